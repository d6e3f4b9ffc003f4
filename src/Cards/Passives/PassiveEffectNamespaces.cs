// Namespaces the passive effects' using-directives name but that hold no type.
namespace Cards.Effects { }
namespace Cards.Modifiers { }
namespace Cards.DescriptionVariables { }
namespace Cards.Passive { }
namespace Creatures.Player.IglesiaDeLaEspada { }
namespace Interfaces { }
namespace Passives { }
namespace Audio { }
namespace Events.CombatEvents { }
namespace DecalsInWorld { }
