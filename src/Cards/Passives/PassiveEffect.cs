using DG.Tweening;
using GameEvents;
using Interaction;
using UnityEngine;
using Managers;
using Enums;
using Helpers;
using Events;
using Visual.ActionVisualControllers;
using Player;
using Visual;

namespace Cards.Passives
{
    //
    // Base class of a passive card's effect.
    //
    public abstract class PassiveEffect : MonoBehaviour
    {
        //
        // The description variable this effect drives, if any.
        //
        public virtual bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            // By default an effect drives no variable: the out value is default and the result is
            // false. Effects that override this return true with their own variable.
            descriptionVariable = default;
            return false;
        }
    }
}
