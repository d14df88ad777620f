// Stands in for the Unity engine: bodies, colliders and rays. No physics engine: every live
// Collider but a WheelCollider is a flat horizontal ground at its transform's height.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 centerOfMass;
        public Vector3 velocity;
        // What AddForce gathered; the host reads and clears it.
        public Vector3 force;

        public void AddForce(Vector3 added)
        {
            force = force + added;
        }
    }

    public class Collider : Component
    {
    }

    public struct WheelFrictionCurve
    {
        public float stiffness;
    }

    public struct WheelHit
    {
        public Collider collider;
        public float sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float radius;
        public float suspensionDistance;
        /// <summary>
        /// This is a writable field set by the host, whereas Unity's rpm is read-only and comes
        /// from its own wheel simulation.
        /// </summary>
        public float rpm;
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
        // Set by the host's physics.
        public float sidewaysSlip;

        public bool GetGroundHit(out WheelHit hit)
        {
            // Only collider and the host-set sidewaysSlip are filled, whereas Unity's WheelHit
            // also gives point, normal, force and forward slip.
            hit = new WheelHit();
            RaycastHit ray;
            if (!Physics.Raycast(transform.position, -transform.up, out ray, radius + suspensionDistance))
                return false;
            hit.collider = ray.collider;
            hit.sidewaysSlip = sidewaysSlip;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var d = direction.normalized;
            var nearest = maxDistance;
            foreach (var ground in Object.FindObjectsOfType<Collider>())
            {
                var distance = (ground.transform.position.y - origin.y) / d.y;
                if (ground is WheelCollider || !(distance >= 0 && distance <= nearest))
                    continue;
                nearest = distance;
                hitInfo.point = origin + d * distance;
                hitInfo.collider = ground;
            }
            return hitInfo.collider != null;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Transform transform;
        public ContactPoint[] contacts;
    }
}
