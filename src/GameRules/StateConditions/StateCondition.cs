/*
 * Base for a state exit test. IsMet answers the test, and OnStateEnter lets a condition reset when
 * the state is entered.
 */
using UnityEngine;

namespace GameRules.StateConditions
{
    public abstract class StateCondition : MonoBehaviour
    {
        public abstract bool IsMet();

        public virtual void OnStateEnter() { }
    }
}
