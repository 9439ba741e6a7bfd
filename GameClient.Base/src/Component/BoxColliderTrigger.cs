/*
 * Passes Unity's trigger enter and exit messages for this object on to the public onTriggerEnter
 * and onTriggerExit delegates. When a delegate is null, that event is simply ignored.
 */
using System;
using UnityEngine;

namespace GameClient.Base.Component
{
    public class BoxColliderTrigger : MonoBehaviour
    {
        private BoxCollider _boxCollider;

        public Action<Collider> onTriggerEnter;
        public Action<Collider> onTriggerExit;

        void Awake()
        {
            _boxCollider = base.gameObject.GetComponent<BoxCollider>();
        }

        void OnTriggerEnter(Collider collider)
        {
            if (onTriggerEnter != null)
                onTriggerEnter(collider);
        }

        void OnTriggerExit(Collider collider)
        {
            if (onTriggerExit != null)
                onTriggerExit(collider);
        }
    }
}
