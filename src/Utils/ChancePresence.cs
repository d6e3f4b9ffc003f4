/*
 * Rolls the inherited chance at Start and destroys the game object when the roll fails.
 */
using UnityEngine;

namespace Utils
{
    public class ChancePresence : Chance
    {
        private void Start()
        {
            if (!Succeeds())
            {
                Destroy(gameObject);
            }
        }
    }
}
