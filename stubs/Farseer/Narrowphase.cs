// Small replacement for Farseer Physics, written for this port from the game's calls only.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>Exact contacts between circles and oriented boxes; normals point from a to b.</summary>
    internal static class Narrowphase
    {
        private static readonly Vector2[] mCornersA = new Vector2[4];
        private static readonly Vector2[] mNormalsA = new Vector2[4];
        private static readonly Vector2[] mCornersB = new Vector2[4];
        private static readonly Vector2[] mNormalsB = new Vector2[4];

        /// <summary>
        /// Circles are tested as exact circles here, whereas Farseer builds every geom, circles
        /// included, from polygon vertices, which is why its CreateCircleGeom takes an edge count.
        /// </summary>
        public static void Collide(Geom a, Geom b, ContactList contacts)
        {
            if (a.mRadius > 0 && b.mRadius > 0)
            {
                CircleCircle(a, b, contacts);
            }
            else if (a.mRadius > 0)
            {
                BoxCircle(b, a, contacts, true);
            }
            else if (b.mRadius > 0)
            {
                BoxCircle(a, b, contacts, false);
            }
            else
            {
                BoxBox(a, b, contacts);
            }
        }

        private static void CircleCircle(Geom a, Geom b, ContactList contacts)
        {
            Vector2 d = b.mCenter - a.mCenter;
            float distance = d.Length();
            float penetration = a.mRadius + b.mRadius - distance;
            if (penetration <= 0)
            {
                return;
            }
            Vector2 normal = distance > 1e-5f ? d / distance : Vector2.UnitY;
            contacts.Add(new Contact(a.mCenter + normal * (a.mRadius - penetration * 0.5f), normal, penetration));
        }

        private static void BoxCircle(Geom box, Geom circle, ContactList contacts, bool flip)
        {
            Vector2 u = box.mAxis;
            Vector2 v = new Vector2(-u.Y, u.X);
            Vector2 d = circle.mCenter - box.mCenter;
            Vector2 p = new Vector2(Vector2.Dot(d, u), Vector2.Dot(d, v));
            Vector2 h = box.mHalfSize;
            Vector2 q = Vector2.Clamp(p, -h, h);
            Vector2 localNormal;
            float penetration;
            if (q == p)
            {
                // Centre inside the box: leave through the nearest face.
                float dx = h.X - Math.Abs(p.X);
                float dy = h.Y - Math.Abs(p.Y);
                if (dx < dy)
                {
                    localNormal = new Vector2(p.X < 0 ? -1 : 1, 0);
                    q.X = localNormal.X * h.X;
                    penetration = circle.mRadius + dx;
                }
                else
                {
                    localNormal = new Vector2(0, p.Y < 0 ? -1 : 1);
                    q.Y = localNormal.Y * h.Y;
                    penetration = circle.mRadius + dy;
                }
            }
            else
            {
                Vector2 diff = p - q;
                float distance = diff.Length();
                if (distance >= circle.mRadius)
                {
                    return;
                }
                localNormal = diff / distance;
                penetration = circle.mRadius - distance;
            }
            Vector2 normal = u * localNormal.X + v * localNormal.Y;
            Vector2 position = box.mCenter + u * q.X + v * q.Y;
            contacts.Add(new Contact(position, flip ? -normal : normal, penetration));
        }

        private static float MaxSeparation(Vector2[] corners1, Vector2[] normals1, Vector2[] corners2, out int edge)
        {
            float best = float.MinValue;
            edge = 0;
            for (int i = 0; i < 4; i++)
            {
                float min = float.MaxValue;
                for (int j = 0; j < 4; j++)
                {
                    min = Math.Min(min, Vector2.Dot(normals1[i], corners2[j] - corners1[i]));
                }
                if (min > best)
                {
                    best = min;
                    edge = i;
                }
            }
            return best;
        }

        /// <summary>Keeps the part of segment p1-p2 where Dot(n, p) &lt;= offset.</summary>
        private static bool Clip(ref Vector2 p1, ref Vector2 p2, Vector2 n, float offset)
        {
            float d1 = Vector2.Dot(n, p1) - offset;
            float d2 = Vector2.Dot(n, p2) - offset;
            if (d1 > 0 && d2 > 0)
            {
                return false;
            }
            if (d1 > 0)
            {
                p1 += (p2 - p1) * (d1 / (d1 - d2));
            }
            else if (d2 > 0)
            {
                p2 += (p1 - p2) * (d2 / (d2 - d1));
            }
            return true;
        }

        private static void BoxBox(Geom a, Geom b, ContactList contacts)
        {
            a.GetBox(mCornersA, mNormalsA);
            b.GetBox(mCornersB, mNormalsB);
            int edgeA, edgeB;
            float separationA = MaxSeparation(mCornersA, mNormalsA, mCornersB, out edgeA);
            if (separationA > 0)
            {
                return;
            }
            float separationB = MaxSeparation(mCornersB, mNormalsB, mCornersA, out edgeB);
            if (separationB > 0)
            {
                return;
            }

            // The reference face is the one of least penetration; the other box's most opposed
            // face is clipped against its sides.
            bool flip = separationB > separationA + 0.05f;
            Vector2[] refCorners = flip ? mCornersB : mCornersA;
            Vector2[] incCorners = flip ? mCornersA : mCornersB;
            Vector2[] incNormals = flip ? mNormalsA : mNormalsB;
            int edge = flip ? edgeB : edgeA;
            Vector2 normal = flip ? mNormalsB[edge] : mNormalsA[edge];

            int incident = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                float dot = Vector2.Dot(incNormals[i], normal);
                if (dot < minDot)
                {
                    minDot = dot;
                    incident = i;
                }
            }
            Vector2 p1 = incCorners[incident];
            Vector2 p2 = incCorners[(incident + 1) % 4];
            Vector2 r1 = refCorners[edge];
            Vector2 r2 = refCorners[(edge + 1) % 4];
            Vector2 tangent = Vector2.Normalize(r2 - r1);
            if (!Clip(ref p1, ref p2, -tangent, -Vector2.Dot(tangent, r1)) ||
                !Clip(ref p1, ref p2, tangent, Vector2.Dot(tangent, r2)))
            {
                return;
            }
            AddClipped(p1, r1, normal, flip, contacts);
            AddClipped(p2, r1, normal, flip, contacts);
        }

        private static void AddClipped(Vector2 point, Vector2 faceCorner, Vector2 normal, bool flip, ContactList contacts)
        {
            float separation = Vector2.Dot(normal, point - faceCorner);
            if (separation <= 0)
            {
                contacts.Add(new Contact(point - normal * (separation * 0.5f), flip ? -normal : normal, -separation));
            }
        }
    }
}
