/*
 * Names a description variable and maps a tarot's charge count to its integer value.
 */
namespace Cards.Tarots
{
    public interface ITarotDescriptionValue
    {
        public string VariableName { get; }

        public int ValueForCharges(int charges);
    }
}
