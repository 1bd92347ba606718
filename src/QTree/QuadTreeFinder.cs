/*
 * Answers shape queries against the QuadTree held by QuadTreeSystem.instance, giving an empty
 * list, or a null entity, when that instance is absent. Each search first asks the tree for an
 * axis-aligned rectangle that encloses the shape. For triangles, circles and polygons it then
 * tests each returned entity exactly. The exact tests read the entity's world Position x and z as
 * 2D x and y, or its QuadTreePosition, so callers pass ground-plane coordinates. The
 * closest-entity searches reuse the radius rectangle query and then rank candidates by squared
 * distance or by direction.
 */
using Core.Enums;
using Core.InGameModels;
using ZenleRix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QTree
{
    public class QuadTreeFinder
    {
        public static List<Entity> FindRect(float left, float bottom, float width, float height)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            return QuadTreeSystem.instance.QuadTree.Query(new BoundingRect(left, bottom, width, height));
        }

        public static List<Entity> FindRect(Vector2 middle, float width, float height)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            return QuadTreeSystem.instance.QuadTree.Query(BoundingRect.FromCenter(middle.x, middle.y, width, height));
        }

        public static List<Entity> FindRect(Vector2 middle, float width, float height, Func<Entity, bool> selector)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            return QuadTreeSystem.instance.QuadTree.Query(BoundingRect.FromCenter(middle.x, middle.y, width, height), selector);
        }

        public static List<Entity> FindRect(Vector2 middle, float radius)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            // The rectangle comes from BoundingRect's centre-and-radius constructor, the same
            // query the closest-entity searches make through the selector overload.
            return QuadTreeSystem.instance.QuadTree.Query(new BoundingRect(middle, radius));
        }

        public static List<Entity> FindTriangle(Vector2 begin, Vector2 end, float oppositeSideWidth)
        {
            Vector2 intersection = end - begin;
            // The base half-vector is perpendicular to the line from begin to end; for begin
            // (0,0), end (10,0) and width 4 it is (0,-2), giving corners (10,-2) and (10,2) and
            // apex (0,0). When begin equals end the normalized vector is zero and the triangle
            // collapses to a point.
            Vector2 rotatedVec = new Vector2(intersection.y, -intersection.x).normalized * oppositeSideWidth * 0.5f;

            return FindTriangle(end + rotatedVec, end - rotatedVec, begin);
        }

        public static List<Entity> FindTriangle(Vector2 p1, Vector2 p2, Vector2 p3)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            // The bounding box of the three corners limits the tree query; the exact test below
            // only filters its result.
            float outerLeft = Mathf.Min(Mathf.Min(p1.x, p2.x), p3.x);
            float outerBottom = Mathf.Min(Mathf.Min(p1.y, p2.y), p3.y);

            float outerRight = Mathf.Max(Mathf.Max(p1.x, p2.x), p3.x);
            float outerTop = Mathf.Max(Mathf.Max(p1.y, p2.y), p3.y);


            var rect = QuadTreeSystem.instance.QuadTree.Query(new BoundingRect(outerLeft, outerBottom, outerRight - outerLeft, outerTop - outerBottom));
            List<Entity> interesting = new List<Entity>();
            foreach (var entity in rect)
            {
                if (entity == null)
                    continue;

                var x = entity.Position.x;
                var y = entity.Position.z;

                //signum of cross-product: v11v21 vs v11v31
                float d1 = x * (p1.y - p2.y) + y * (p2.x - p1.x) + (p1.x * p2.y - p1.y * p2.x);
                //signum of cross-product: v12v22 vs v21v22
                float d2 = x * (p2.y - p3.y) + y * (p3.x - p2.x) + (p2.x * p3.y - p2.y * p3.x);
                //signum of cross-product: v13v23 vs v31v32
                float d3 = x * (p3.y - p1.y) + y * (p1.x - p3.x) + (p3.x * p1.y - p3.y * p1.x);

                // Each d tells which side of one edge the point lies on. A point is inside or on
                // an edge when all three share a sign, which works for either corner order. For
                // corners (0,0), (10,0), (0,10) and point (1,1), d1 = 10, d2 = 80 and d3 = 10, so
                // it is kept. Only the entity centre is tested, not its radius.
                if ((d1 <= 0 && d2 <= 0 && d3 <= 0) || (d1 >= 0 && d2 >= 0 && d3 >= 0))
                {
                    interesting.Add(entity);
                }
            }

            return interesting;
        }

        public static List<Entity> FindCircle(Vector2 pos, float range)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            // The query square has side 2·range and is centred on pos, so it encloses the circle;
            // its corners are removed by the exact test.
            var rect = QuadTreeSystem.instance.QuadTree.Query(new BoundingRect(pos.x - range, pos.y - range, range * 2, range * 2));
            List<Entity> interesting = new List<Entity>();
            // Squared distances avoid a square root. With range 3 the limit is 9, so an offset of
            // (2,2) at 8 is kept and one of (3,1) at 10 is dropped.
            float sqrRange = range * range;
            for (int j = 0; j < rect.Count; j++)
            {
                var other = rect[j];
                if (other == null)
                    continue;

                float circleX = other.Position.x;
                float circleY = other.Position.z;

                float diffX = circleX - pos.x;
                float diffY = circleY - pos.y;

                if ((diffX * diffX + diffY * diffY) <= sqrRange)
                {
                    interesting.Add(other);
                }
            }

            return interesting;
        }

        public static List<Entity> FindRect(Vector2 middle, float radius, Func<Entity, bool> selector)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            return QuadTreeSystem.instance.QuadTree.Query(new BoundingRect(middle, radius), selector);
        }

        public static List<Entity> FindCircle(Vector2 pos, float range, Func<Entity, bool> selector)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            var rect = QuadTreeSystem.instance.QuadTree.Query(new BoundingRect(pos.x - range, pos.y - range, range * 2, range * 2));
            List<Entity> interesting = new List<Entity>();
            float sqrRange = range * range;
            for (int j = 0; j < rect.Count; j++)
            {
                var other = rect[j];
                if (other == null)
                    continue;

                float circleX = other.Position.x;
                float circleY = other.Position.z;

                float diffX = circleX - pos.x;
                float diffY = circleY - pos.y;

                // The non-short-circuit & runs the selector for every non-null candidate, even
                // ones outside the circle.
                if ((diffX * diffX + diffY * diffY) <= sqrRange & selector(other))
                {
                    interesting.Add(other);
                }
            }

            return interesting;
        }

        public static List<Entity> FindInLine(ThickLine poly)
        {
            return FindInPoly(poly);
        }

        public static List<Entity> FindInLine(Vector2 beg, Vector2 end, float width)
        {
            // The ThickLine built from the two points and the width is searched as a polygon.
            ThickLine line = new ThickLine(beg, end, width);
            return FindInPoly(line);
        }

        public static List<Entity> FindInPoly(IList<Vector2> poly)
        {
            if (QuadTreeSystem.instance == null)
            {
                return new List<Entity>();
            }

            //little bounding box :)
            Vector2 left = poly[0];
            Vector2 up = poly[0];

            for (int i = 1; i < poly.Count; ++i)
            {
                if (poly[i].x < left.x)
                {
                    left.x = poly[i].x;
                }

                if (poly[i].y < left.y)
                {
                    left.y = poly[i].y;
                }

                if (poly[i].x > up.x)
                {
                    up.x = poly[i].x;
                }

                if (poly[i].y > up.y)
                {
                    up.y = poly[i].y;
                }
            }

            Vector2 middle = (up + left) * 0.5f;

            var resultFromQTree = QuadTreeSystem.instance.QuadTree.Query(new BoundingRect(left.x, left.y, Mathf.Abs(up.x - left.x), Mathf.Abs(up.y - left.y)));
            List<Entity> result = new List<Entity>();

            foreach (var entity in resultFromQTree)
            {
                // An entity counts when its centre is inside, or when the point one radius from
                // the centre toward the box middle is inside, so bodies overlapping the edge are
                // caught. For centre (5,0), middle (0,0) and radius 1, the second point is (4,0).
                if (MathSupport.IsInPoly(poly, entity.QuadTreePosition) || MathSupport.IsInPoly(poly, entity.QuadTreePosition + (middle - entity.QuadTreePosition).normalized * entity.Radius))
                {
                    result.Add(entity);
                }
            }
            return result;
        }

        public static Entity FindClosestEntity(Vector2 position2D, float maxRange, Func<Entity, bool> canTargetEntity)
        {
            Entity result = null;
            // Starting at maxRange squared means only entities strictly closer than maxRange can
            // win, and the strict < keeps the earlier of two equal distances; if nothing is in
            // range the result is null.
            float bestDistance = maxRange * maxRange;

            var nodesInArea = FindRect(position2D, maxRange, canTargetEntity);

            foreach (var node in nodesInArea)
            {
                var distance = (node.QuadTreePosition - position2D).sqrMagnitude;
                if (distance < bestDistance)
                {
                    result = node;
                    bestDistance = distance;
                }
            }

            return result;
        }

        public static Entity FindClosestEntityWithPriority(Vector2 position2D, float rawMinRange, float rawMaxRange, Func<Entity, bool> canTargetEntity, EntityCategory prioritizedTarget)
        {
            // bestHero holds the closest entity with the prioritized category, bestFighter the
            // closest other non-hero and bestOtherHero the closest other hero, scored by
            // bestPrioDistance, bestHeroDistance and bestFighterDistance in that order.
            float bestPrioDistance = float.MaxValue;
            Entity bestHero = null;
            float bestHeroDistance = float.MaxValue;
            Entity bestFighter = null;
            float bestFighterDistance = float.MaxValue;
            Entity bestOtherHero = null;

            var nodesInArea = FindRect(position2D, rawMaxRange, canTargetEntity);

            foreach (var node in nodesInArea)
            {
                var hasPriority = EntityCategoryHelper.HasCategory(node, prioritizedTarget);
                // Once a prioritized entity is found, no other entity can win, and once a non-hero
                // is found, no hero can, so those candidates are skipped early.
                if (!hasPriority && bestHero != null)
                    continue;
                if (!hasPriority && node.IsHero && bestFighter != null)
                    continue;

                // The accepted ring widens by the target's radius, and its inner edge stops at 0;
                // with min 2, max 5 and radius 1, squared distances from 1 to 36 pass.
                float targetMinRawRange = Mathf.Max(rawMinRange - node.Radius, 0);
                float targetMaxRawRange = Mathf.Max(rawMaxRange + node.Radius, 0);

                float distance = (node.QuadTreePosition - position2D).sqrMagnitude;
                if (distance >= targetMinRawRange * targetMinRawRange && distance <= targetMaxRawRange * targetMaxRawRange)
                {
                    if (hasPriority && distance < bestPrioDistance)
                    {
                        bestHero = node;
                        bestPrioDistance = distance;
                    }
                    else if (!hasPriority && !node.IsHero && distance < bestHeroDistance)
                    {
                        bestFighter = node;
                        bestHeroDistance = distance;
                    }
                    else if (!hasPriority && node.IsHero && distance < bestFighterDistance)
                    {
                        bestOtherHero = node;
                        bestFighterDistance = distance;
                    }
                }
            }

            // Tiers are tried in order: prioritized entity, then non-hero, then hero.
            if (bestHero != null)
                return bestHero;
            if (bestFighter != null)
                return bestFighter;
            return bestOtherHero;
        }
        
        public static Entity FindClosestByAngleEntityWithPriority(Vector2 position2D, Vector2 forward, float rawMinRange, float rawMaxRange, Func<Entity, bool> canTargetEntity, EntityCategory prioritizedTarget)
        {
            // Same tiers and range ring as the distance version, but within a tier the winner has
            // the largest dot product between the unit direction to it and forward, so the scores
            // start at float.MinValue.
            float bestPrioDistance = float.MinValue;
            Entity bestHero = null;
            float bestHeroDistance = float.MinValue;
            Entity bestFighter = null;
            float bestFighterDistance = float.MinValue;
            Entity bestOtherHero = null;

            var nodesInArea = FindRect(position2D, rawMaxRange, canTargetEntity);

            foreach (var node in nodesInArea)
            {
                var hasPriority = EntityCategoryHelper.HasCategory(node, prioritizedTarget);
                if (!hasPriority && bestHero != null)
                    continue;
                if (!hasPriority && node.IsHero && bestFighter != null)
                    continue;

                float targetMinRawRange = Mathf.Max(rawMinRange - node.Radius, 0);
                float targetMaxRawRange = Mathf.Max(rawMaxRange + node.Radius, 0);

                Vector2 directionToTarget = node.QuadTreePosition - position2D;
                float distance = directionToTarget.sqrMagnitude;
                if (distance >= targetMinRawRange * targetMinRawRange && distance <= targetMaxRawRange * targetMaxRawRange)
                {
                    // With forward (1,0), a target straight ahead scores 1 and one at a right
                    // angle scores 0; a target at the exact same position has a zero direction and
                    // also scores 0.
                    float dot = Vector2.Dot(directionToTarget.normalized, forward);
                    if (hasPriority && dot > bestPrioDistance)
                    {
                        bestHero = node;
                        bestPrioDistance = dot;
                    }
                    else if (!hasPriority && !node.IsHero && dot > bestHeroDistance)
                    {
                        bestFighter = node;
                        bestHeroDistance = dot;
                    }
                    else if (!hasPriority && node.IsHero && dot > bestFighterDistance)
                    {
                        bestOtherHero = node;
                        bestFighterDistance = dot;
                    }
                }
            }

            if (bestHero != null)
                return bestHero;
            if (bestFighter != null)
                return bestFighter;
            return bestOtherHero;
        }

        private static void CalcFuncLine(Vector2 p1, Vector2 p2, out float a, out float b, out float c)
        {
            if (p1.x == p2.x)
            {
                a = -1;
                b = 0;
                c = p1.x;
                return;
            }
            if (p1.y == p2.y)
            {
                a = 0;
                b = 1;
                c = p1.y;
                return;
            }

            a = -(p1.y - p2.y) / (p1.x - p2.x);
            b = 1;
            c = p1.y + (a * p1.x);
        }
    }
}
