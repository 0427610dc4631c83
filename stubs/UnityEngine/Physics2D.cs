// A stand-in for Unity's engine, written for this game: box colliders, and rays and boxes cast against them.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        internal float distance;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = -1)
        {
            return Cast(origin, Vector2.zero, direction, distance, layerMask);
        }

        /// <summary>
        /// The cast uses the upright box that bounds the turned one, so a 1 by 1 box at 45 degrees
        /// casts as about 1.41 by 1.41, whereas Unity casts the turned box itself.
        /// </summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask = -1)
        {
            double turn = angle * Math.PI / 180;
            float cos = Mathf.Abs((float)Math.Cos(turn)), sin = Mathf.Abs((float)Math.Sin(turn));
            Vector2 around = new Vector2(size.x * cos + size.y * sin, size.x * sin + size.y * cos);
            return Cast(origin, around / 2, direction, Math.Max(distance, 0), layerMask);
        }

        // Moves a box of half size "half" (a point when zero) from origin along direction, and finds
        // each collider that it touches (a ray) or overlaps by more than an edge (a box), nearest first.
        private static RaycastHit2D[] Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
        {
            bool ray = half.x == 0 && half.y == 0;
            Vector2 step = direction.normalized;
            float[] from = { origin.x, origin.y }, along = { step.x, step.y }, extent = { half.x, half.y };
            // Only box colliders are found, and their size ignores the object's scale, whereas
            // Unity scales a collider with its transform.
            return Object.FindObjectsOfType<BoxCollider2D>().Where(box => (layerMask & 1 << box.gameObject.layer) != 0).Select(box =>
            {
                Vector2 centre = (Vector2)box.transform.position + box.offset;
                float[] at = { centre.x, centre.y }, own = { box.size.x / 2, box.size.y / 2 };
                float[] reach = { own[0] + half.x, own[1] + half.y };
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int face = -1;
                for (int axis = 0; axis < 2; axis++)
                {
                    float offset = from[axis] - at[axis];
                    if (along[axis] == 0)
                    {
                        if (ray ? Math.Abs(offset) > reach[axis] : Math.Abs(offset) >= reach[axis])
                        {
                            exit = -1;
                        }
                        continue;
                    }
                    float near = (-Math.Sign(along[axis]) * reach[axis] - offset) / along[axis];
                    float far = (Math.Sign(along[axis]) * reach[axis] - offset) / along[axis];
                    if (near > enter)
                    {
                        enter = near;
                        face = axis;
                    }
                    exit = Math.Min(exit, far);
                }
                bool hit = ray ? enter <= exit && exit >= 0 && enter <= distance : enter < exit && exit > 0 && enter < distance;
                if (!hit)
                {
                    return new RaycastHit2D();
                }
                float moved = Math.Max(enter, 0);
                Vector2 normal = -step;
                if (enter >= 0 && face >= 0)
                {
                    normal = face == 0 ? new Vector2(-Math.Sign(step.x), 0) : new Vector2(0, -Math.Sign(step.y));
                }
                Vector2 point = origin + step * moved;
                if (!ray)
                {
                    float[] meet = new float[2];
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float low = Math.Max(from[axis] + along[axis] * moved - extent[axis], at[axis] - own[axis]);
                        float high = Math.Min(from[axis] + along[axis] * moved + extent[axis], at[axis] + own[axis]);
                        meet[axis] = (low + high) / 2;
                    }
                    point = new Vector2(meet[0], meet[1]);
                }
                return new RaycastHit2D { collider = box, point = point, normal = normal, distance = moved };
            }).Where(hit => hit.collider != null).OrderBy(hit => hit.distance).ToArray();
        }
    }
}
