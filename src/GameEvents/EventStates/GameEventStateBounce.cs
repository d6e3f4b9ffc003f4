/*
 * Plays a DOTween punch on the event's parent object: a scale punch, a vertical hop, or both
 * together. Entry remembers the local scale and position and builds one sequence, joining each
 * enabled punch so they all start at once. Exit kills the sequence and puts the remembered scale
 * and position back, so leaving mid-punch leaves no distortion.
 */
using DG.Tweening;
using UnityEngine;

namespace GameEvents.EventStates
{
    public class GameEventStateBounce : GameEventState
    {
        [SerializeField]
        protected bool _scalePunchEnabled = true;
        [SerializeField]
        protected Vector3 _scalePunchStrength = new Vector3(0.2f, 0.2f, 0.2f);
        [SerializeField]
        protected float _scalePunchDuration = 0.35f;
        [SerializeField]
        protected int _scalePunchVibrato = 8;
        [SerializeField]
        protected float _scalePunchElasticity = 1f;

        [SerializeField]
        protected bool _hopEnabled = false;
        [SerializeField]
        protected float _hopStrength = 0.15f;
        [SerializeField]
        protected float _hopDuration = 0.35f;
        [SerializeField]
        protected int _hopVibrato = 6;
        [SerializeField]
        protected float _hopElasticity = 0.8f;

        private Sequence _bounceSequence;
        private Vector3 _originalLocalScale;
        private Vector3 _originalLocalPosition;

        protected override void OnEnterLogic()
        {
            var targetTransform = _parentGameObject.transform;
            _originalLocalScale = targetTransform.localScale;
            _originalLocalPosition = targetTransform.localPosition;
            // A fresh sequence is built on each entry, and exit kills it.
            _bounceSequence = DOTween.Sequence();

            if (_scalePunchEnabled)
            {
                _bounceSequence.Join(targetTransform
                    .DOPunchScale(_scalePunchStrength, _scalePunchDuration, _scalePunchVibrato, _scalePunchElasticity));
            }

            if (_hopEnabled)
            {
                _bounceSequence.Join(targetTransform
                    .DOPunchPosition(new Vector3(0f, _hopStrength, 0f), _hopDuration, _hopVibrato, _hopElasticity, false));
            }
        }

        protected override void OnExitLogic()
        {
            // Killing the sequence first stops the tweens from writing after the restore below.
            _bounceSequence?.Kill();

            var targetTransform = _parentGameObject.transform;
            targetTransform.localScale = _originalLocalScale;
            targetTransform.localPosition = _originalLocalPosition;
        }
    }
}
