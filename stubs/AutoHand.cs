// Stand-in for Auto Hand (Autohand): the VR player body and grabbable items, without hands or
// physics-driven movement.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Autohand
{
    [RequireComponent(typeof(Rigidbody))]
    public class AutoHandPlayer : MonoBehaviour
    {
        public static AutoHandPlayer Instance;

        public Rigidbody body;
        public bool useMovement = true;
        public float climbingDrag;

        private void Awake()
        {
            Instance = this;
            body = GetComponent<Rigidbody>();
        }

        public void SetPosition(Vector3 position) => transform.position = position;

        public void SetRotation(Quaternion rotation) => transform.rotation = rotation;

        public void Jump(float jumpPower)
        {
            Vector3 v = body.velocity;
            v.y = jumpPower;
            body.velocity = v;
        }
    }

    [RequireComponent(typeof(Rigidbody))]
    public class Grabbable : MonoBehaviour
    {
        public Rigidbody body => GetComponent<Rigidbody>();
    }

    [Serializable]
    public class UnityMagneticEvent : UnityEvent
    {
    }
}
