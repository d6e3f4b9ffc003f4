/*
 * Eases the local position and rotation towards targets set by callers, and each target starts
 * only after its own delay. Setting a target records it along with a start time. Update then
 * closes a fraction of the remaining gap every frame, so the motion slows as it nears the target.
 * Disabling smoothing freezes the motion without clearing the targets, so enabling it again
 * resumes towards them.
 */
using UnityEngine;

namespace Visual
{
    /// <summary>
    /// Eases the object's local position and rotation towards targets, while smoothing is on.
    /// </summary>
    public class PositionSmoother : MonoBehaviour
    {
        [SerializeField, Min(0.01f)] private float _smoothSpeed = 12f;

        private bool _smoothing = true;
        /// <summary>
        /// False until a target is set, so Update leaves the transform alone before the first call.
        /// </summary>
        private bool _hasTargetPosition;
        private bool _hasTargetRotation;
        private Vector3 _targetLocalPosition;
        private Quaternion _targetLocalRotation = Quaternion.identity;
        private float _positionStartTime;
        private float _rotationStartTime;

        public void EnableSmoothing()
        {
            _smoothing = true;
        }

        public void DisableSmoothing()
        {
            _smoothing = false;
        }

        /// <summary>The object starts moving towards the position after the delay, in seconds.</summary>
        public void SetTargetLocalPosition(Vector3 localPosition, float delay)
        {
            _targetLocalPosition = localPosition;
            // Measured in game time. A delay of 0.5 at time 10 means Update starts moving at time
            // 10.5 or later.
            _positionStartTime = Time.time + delay;
            _hasTargetPosition = true;
        }

        public void SetTargetLocalRotation(Quaternion localRotation, float delay)
        {
            _targetLocalRotation = localRotation;
            _rotationStartTime = Time.time + delay;
            _hasTargetRotation = true;
        }

        private void Update()
        {
            if (!_smoothing)
            {
                return;
            }
            // At speed 12 and a 1/60 s frame the step is 0.2 of the gap. A frame longer than 1/12
            // s clamps the step to 1, which lands exactly on the target.
            float step = Mathf.Clamp01(_smoothSpeed * Time.deltaTime);
            if (_hasTargetPosition && Time.time >= _positionStartTime)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, _targetLocalPosition, step);
            }
            if (_hasTargetRotation && Time.time >= _rotationStartTime)
            {
                transform.localRotation = Quaternion.Slerp(transform.localRotation, _targetLocalRotation, step);
            }
        }
    }
}
