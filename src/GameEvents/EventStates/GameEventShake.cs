/*
 * Rocks an object about one axis with a sine wave whose amplitude eases from full to zero over the
 * shake duration. The target is the configured object or, if none is set, the event's parent
 * object. A static table records which shake instance owns each target's local rotation. Entering
 * claims it and each tick checks it. Exiting resets the rotation and releases it only if this
 * shake is still the owner, so the latest shake to enter wins and earlier ones stop writing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventShake : GameEventState
    {
        [SerializeField]
        protected GameObject _shakenObject;

        [SerializeField]
        protected float _shakeIntensity;

        [SerializeField]
        protected float _shakeDuration;

        [SerializeField]
        protected Vector3 _shakeAxis = Vector3.forward;

        [SerializeField]
        protected float _oscillationFrequency = 20.0f;

        // Each target has a single local-rotation owner — this class is the only intentional mutator.
        private static readonly Dictionary<EntityId, EntityId> _ownerByTargetInstance = new Dictionary<EntityId, EntityId>();

        private Transform _targetTransform;
        private Vector3 _normalizedAxis;

        protected override void OnEnterLogic()
        {
            // With no positive shake duration the target is never set, so every tick and the exit
            // do nothing.
            if (_shakeDuration <= 0.0f)
            {
                return;
            }

            // A zero-length axis falls back to forward, so the rotation always has a direction.
            _normalizedAxis = _shakeAxis.sqrMagnitude > 0.0f ? _shakeAxis.normalized : Vector3.forward;
            _targetTransform = GetShakenObject()?.transform;
            if (_targetTransform == null)
            {
                return;
            }

            // Claiming overwrites any earlier owner of this target.
            ClaimOwnership(_targetTransform);
        }

        protected override void OnExitLogic()
        {
            if (_targetTransform != null && HasOwnership(_targetTransform))
            {
                // The target ends at identity local rotation.
                _targetTransform.localRotation = Quaternion.identity;
                ReleaseOwnership(_targetTransform);
            }

            _targetTransform = null;
        }

        protected override GameEventState OnTickLogic()
        {
            if (_targetTransform == null)
            {
                return this;
            }

            // A parallel state may take the shake over mid-tick; drop, don't fight it.
            if (!HasOwnership(_targetTransform))
            {
                _targetTransform = null;
                return this;
            }

            // Example: intensity 10, frequency 20 and shake duration 1 give sin(π/2) = 1 at 0.0125
            // s, with an eased factor near 1, so about 10 degrees. At progress 0.5 SmoothStep
            // gives 0.5 and the peak drops to 5. Progress uses the shake duration, while the state
            // itself ends at its scaled duration.
            float localTime = Time.time - _startTime;
            float progress = Mathf.Clamp01(localTime / _shakeDuration);
            float easedIntensity = 1.0f - Mathf.SmoothStep(0.0f, 1.0f, progress);
            float angle = Mathf.Sin(localTime * _oscillationFrequency * Mathf.PI * 2.0f) * _shakeIntensity * easedIntensity;

            _targetTransform.localRotation = Quaternion.AngleAxis(angle, _normalizedAxis);
            return this;
        }

        private void ClaimOwnership(Transform targetTransform)
        {
            _ownerByTargetInstance[targetTransform.GetEntityId()] = GetEntityId();
        }

        private bool HasOwnership(Transform targetTransform)
        {
            if (targetTransform == null)
            {
                return false;
            }

            return _ownerByTargetInstance.TryGetValue(targetTransform.GetEntityId(), out EntityId shakeOwner) && shakeOwner == GetEntityId();
        }

        private void ReleaseOwnership(Transform targetTransform)
        {
            if (targetTransform == null)
            {
                return;
            }

            EntityId targetEntityId = targetTransform.GetEntityId();
            if (_ownerByTargetInstance.TryGetValue(targetEntityId, out EntityId shakeOwner) && shakeOwner == GetEntityId())
            {
                _ownerByTargetInstance.Remove(targetEntityId);
            }
        }

        protected GameObject GetShakenObject()
        {
            return _shakenObject != null ? _shakenObject : _parentGameObject;
        }
    }
}
