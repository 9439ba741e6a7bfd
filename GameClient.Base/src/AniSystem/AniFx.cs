/*
 * Keeps an effect object placed on a target transform. SetFollow stores the target and an offset,
 * and Release drops them. UpdateFollow does the actual placing, so the effect moves only as often
 * as something calls it. Each call compares the target's world position and the effect's own local
 * rotation and scale with cached copies. It re-places the effect only when one of them changed,
 * and returns whether it did.
 */
using UnityEngine;

namespace GameClient.Base.AniSystem
{
    public class AniFx : MonoBehaviour
    {
        private bool _isFollow = false;
        private Transform _followTransform = null;
        private Transform _transform = null;

        private Vector3 _followOffset = Vector3.zero;

        private bool _bPositionDirty = false;
        private bool _bRotationDirty = false;
        private bool _bScaleDirty = false;
        private Vector3 _position = Vector3.zero;
        private Quaternion _rotation = Quaternion.identity;
        private Vector3 _scale = Vector3.one;
        private Matrix4x4 _matrix = Matrix4x4.identity;

        void Awake()
        {
            _transform = this.transform;
        }

        public void SetFollow(Transform transform, float x, float y, float z)
        {
            _isFollow = true;
            _followTransform = transform;
            _followOffset.Set(x, y, z);
        }

        public void Release()
        {
            _isFollow = false;
            _followTransform = null;
        }

        public bool UpdateFollow()
        {
            if (!_isFollow) return false;
            if (_transform == null) return false;
            if (_followTransform == null) return false;

            // The cached fields hold the values seen on the last call. Because rotation and scale
            // are read from this effect rather than the target, a change to either of them also
            // forces a re-place.
            _bPositionDirty = CheckVector3Dirty(_followTransform.position, ref _position);
            _bRotationDirty = CheckQuaternionDirty(_transform.localRotation, ref _rotation);
            _bScaleDirty = CheckVector3Dirty(_transform.localScale, ref _scale);

            if (_bPositionDirty || _bRotationDirty || _bScaleDirty)
            {
                UpdateTransform();
                return true;
            }
            return false;
        }

        private void UpdateTransform()
        {
            // The target's world position is written as the effect's local position. With a zero
            // offset, this is the final result.
            _transform.localPosition = _followTransform.position;
            // With an offset, the offset point goes through a TRS made of the target position and
            // this effect's rotation and scale. For example, a target at (10,0,0) with no
            // rotation, scale 2 and offset (1,0,0) gives (12,0,0).
            if (_followOffset.x != 0 || _followOffset.y != 0 || _followOffset.z != 0)
            {
                _matrix.SetTRS(_position, _rotation, _scale);
                _transform.localPosition = _matrix.MultiplyPoint3x4(_followOffset);
            }
        }

        /// <summary>
        /// The comparison uses exact floats, so any tiny change counts as dirty. When values
        /// differ, the cached copy b is updated in place.
        /// </summary>
        private bool CheckQuaternionDirty(Quaternion a, ref Quaternion b)
        {
            bool dirty = false;
            if (a.x != b.x || a.y != b.y || a.z != b.z || a.w != b.w)
            {
                dirty = true;
                b.Set(a.x, a.y, a.z, a.w);
            }
            else
            {
                dirty = false;
            }
            return dirty;
        }

        private bool CheckVector3Dirty(Vector3 a, ref Vector3 b)
        {
            bool dirty = false;
            if (a.x != b.x || a.y != b.y || a.z != b.z)
            {
                dirty = true;
                b.Set(a.x, a.y, a.z);
            }
            else
            {
                dirty = false;
            }
            return dirty;
        }
    }
}
