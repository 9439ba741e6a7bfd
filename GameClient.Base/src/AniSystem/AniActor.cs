/*
 * Applies a position, a yaw angle and a uniform scale to this object's transform, writing only the
 * parts whose dirty flag is set. SetTRS uses the transform cached in Awake, so it must not be
 * called before Awake has run. Position is set in world space, while angle and scale are set
 * locally.
 */
using UnityEngine;

namespace GameClient.Base.AniSystem
{
    public class AniActor : MonoBehaviour
    {
        public int id;
        private Transform _transform = null;
        private Vector3 _position = Vector3.zero;
        private Vector3 _localEulerAngles = Vector3.zero;
        private Vector3 _scale = Vector3.one;

        void Awake()
        {
            _transform = this.transform;
        }

        public void SetTRS(bool bPositionDirty, float x, float y, float z, bool bAngleDirty, float angle, bool bScaleDirty, float scale)
        {
            if (bPositionDirty)
            {
                _position.Set(x, y, z);
                _transform.position = _position;
            }
            if (bAngleDirty)
            {
                // Rotation is about the local Y axis only, and X and Z are always zero. For
                // example, angle 90 gives local Euler angles (0, 90, 0).
                _localEulerAngles.Set(0f, angle, 0f);
                _transform.localEulerAngles = _localEulerAngles;
            }
            if (bScaleDirty)
            {
                _scale.Set(scale, scale, scale);
                _transform.localScale = _scale;
            }
        }
    }
}
