/*
 * Resolves a moving box against level platforms and answers contact queries about it.
 * ApplyMovement clamps a requested displacement per axis against the non-sliding platforms in the
 * collidable's Platforms collection, lifting the box onto a nearby platform top for nearly
 * horizontal moves. When nothing overlaps, it raycasts from the leading corners instead, then adds
 * the result to the collidable's Position. The platforms that clamped the move are kept in
 * _collidingPlatforms, and the parameterless queries iterate that set against the current
 * BoundingBox, so they describe the contacts of the last move that hit something.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollisionHandler
{
    /// <summary>
    /// Multiplier on the box width that gives the Near* tolerance; at 1.0, a box 2 units wide
    /// treats any face within 2 units as near.
    /// </summary>
    private const float ClosenessFactor = 1.0f;
    private const float consideredHorizontal = 10.0f;

    private ICollidable _collidable;

    /// <summary>
    /// Replaced by ApplyMovement only when a move touches something, so a free move leaves the
    /// previous contacts in place; while still empty, the loops over it return their empty-set
    /// defaults.
    /// </summary>
    private ICollection<Platform> _collidingPlatforms;

    public CollisionHandler(ICollidable collidable)
    {
        _collidable = collidable;
        _collidingPlatforms = new LinkedList<Platform>();
    }
    private static readonly int platformLayer = LayerMask.NameToLayer("Platform");
    /// <summary>
    /// Filter for the ApplyMovement and clearance-above raycasts; the horizontal clearance cast
    /// builds its own mask from a platform's collider instead.
    /// </summary>
    private static readonly int platformLayerMask = 1 << platformLayer;

    /// <summary>
    /// One bit per box corner, with side groups built from them. none is the complement of all, so
    /// it holds no corner bits, and ORing side groups into it leaves exactly those corners set for
    /// testing.
    /// </summary>
    enum CornerTest
    {
        topRight = 1 << 0,
        bottomRight = 1 << 1,
        bottomLeft = 1 << 2,
        topLeft = 1 << 3,
        top = topLeft | topRight,
        bottom = bottomLeft | bottomRight,
        left = topLeft | bottomLeft,
        right = topRight | bottomRight,
        all = top | bottom,
        none = ~all
    }

    /// <summary>
    /// Platform that clamped the vertical part of the last move, or null; unlike
    /// _collidingPlatforms, it is overwritten on every call.
    /// </summary>
    public Platform VerticalBlocking { get; private set; }

    /// <summary>
    /// horz and vert are the box moved along one axis only, so each axis is clamped on its own;
    /// after is the full move and picks which platforms the end position would enter.
    /// </summary>
    public void ApplyMovement(Vector2 adjustment)
    {
        // Working copy that the clamps shrink; the raycast stage still takes its direction and
        // length from the original adjustment.
        Vector2 adjust = adjustment;

        Rectangle rect = _collidable.BoundingBox;
        var after = new Rectangle(rect.Center + adjust, rect.Size);

        Rectangle horz = rect.Clone();
        horz.SetCenter(rect.Center.x + adjust.x, rect.Center.y);
        Rectangle vert = rect.Clone();
        vert.SetCenter(rect.Center.x, rect.Center.y + adjust.y);

        var colliding = new LinkedList<Platform>();

        Platform vertBlock = null;

        // Example of the step-up: a box 1 wide with its bottom at 0 meets a platform whose top is
        // at 0.3. DistanceToPlatformTop is -0.3, inside the tolerance of 1, so clampedAdjustment
        // is 0.3. If nothing overlaps the lifted box, adjust.y becomes 0.3 and the box stands on
        // the platform.
        if (NearlyHorizontal(adjust))
        {
            // Cleared for good by the first overlapped platform that is not near its top or whose
            // lifted position is blocked; from then on, platforms go through the ordinary per-axis
            // clamp.
            bool hitFloor = true;
            foreach (var platform in _collidable.Platforms)
            {
                if (!platform.IsSliding() && after.Overlaps(platform.Rectangle))
                {
                    if (hitFloor)
                    {
                        if (NearTop(platform))
                        {
                            float clampedAdjustment = -ClampToVerticalEdge(platform);
                            var afterClamped = new Rectangle(after.Center.x, rect.Center.y + clampedAdjustment, after.Size.x, after.Size.y);
                            // Any overlap of the lifted box with a non-sliding platform blocks the
                            // step-up.
                            foreach (var platformAfterClamp in _collidable.Platforms)
                            {
                                if (!platformAfterClamp.IsSliding() && afterClamped.Overlaps(platformAfterClamp.Rectangle))
                                {
                                    hitFloor = false;
                                    break;
                                }
                            }
                            if (hitFloor && clampedAdjustment > adjust.y)
                            {
                                adjust.y = clampedAdjustment;
                                vertBlock = platform;
                                colliding.AddLast(platform);
                            }
                            else if (Mathf.Approximately(clampedAdjustment, adjust.y))
                            {
                                // A lift equal to the planned vertical move still counts as
                                // contact but does not set the vertical blocker.
                                colliding.AddLast(platform);
                            }
                        }
                        else
                        {
                            hitFloor = false;
                        }

                    }
                    if (!hitFloor)
                    {
                        bool collide = false;
                        if (horz.Overlaps(platform.Rectangle))
                        {
                            // Keeps whichever displacement is shorter, so several platforms in one
                            // move can only shrink it further.
                            float clampedAdjustment = -ClampToHorizontalEdge(platform);
                            if (Mathf.Abs(clampedAdjustment) < Mathf.Abs(adjust.x))
                            {
                                adjust.x = clampedAdjustment;
                                collide = true;
                            }
                        }
                        if (vert.Overlaps(platform.Rectangle))
                        {
                            // The sign is flipped because ClampToVerticalEdge returns how far the
                            // box sits past the face, and the correction must cancel that.
                            float clampedAdjustment = -ClampToVerticalEdge(platform);
                            if (Mathf.Abs(clampedAdjustment) < Mathf.Abs(adjust.y))
                            {
                                adjust.y = clampedAdjustment;
                                collide = true;
                                vertBlock = platform;
                            }
                        }
                        if (collide)
                        {
                            colliding.AddLast(platform);
                        }
                    }
                }
            }
        }
        else
        {
            foreach (var platform in _collidable.Platforms)
            {
                if (!platform.IsSliding())
                {
                    bool collide = false;
                    if (horz.Overlaps(platform.Rectangle))
                    {
                        // ClampToHorizontalEdge returns 0 when no side face is within tolerance,
                        // which then zeroes adjust.x. Example: box right at 5, platform left at
                        // 5.2, adjust.x 0.5; the distance is -0.2 and the clamp 0.2, so the box
                        // stops flush against the face.
                        float clampedAdjustment = -ClampToHorizontalEdge(platform);
                        if (Mathf.Abs(clampedAdjustment) < Mathf.Abs(adjust.x))
                        {
                            adjust.x = clampedAdjustment;
                            collide = true;
                        }
                    }
                    if (vert.Overlaps(platform.Rectangle))
                    {
                        float clampedAdjustment = -ClampToVerticalEdge(platform);
                        if (Mathf.Abs(clampedAdjustment) < Mathf.Abs(adjust.y))
                        {
                            adjust.y = clampedAdjustment;
                            collide = true;
                            vertBlock = platform;
                        }
                    }
                    if (collide)
                    {
                        colliding.AddLast(platform);
                    }
                }
            }
        }
        // The overlap tests only look at start and end positions; casting along the path catches
        // platforms crossed in between.
        if (colliding.Count == 0)
        {
            float distance = adjustment.magnitude;
            // Each non-zero axis adds the two corners on its side, so a diagonal move casts from
            // three corners and an axis-aligned one from two.
            var corners = CornerTest.none;
            if (adjustment.x > 0)
                corners |= CornerTest.right;
            else if (adjustment.x < 0)
                corners |= CornerTest.left;
            if (adjustment.y > 0)
                corners |= CornerTest.top;
            else if (adjustment.y < 0)
                corners |= CornerTest.bottom;

            RaycastHit hit;

            // A hit shortens only the axes on which its normal has a component, and only when the
            // corner-to-hit delta is shorter than what remains of that axis.
            if ((corners & CornerTest.topRight) == CornerTest.topRight
                && Physics.Raycast(_collidable.BoundingBox.TopRight, adjustment, out hit, distance, platformLayerMask))
            {
                var delta = (Vector2)hit.point - _collidable.BoundingBox.TopRight;
                if (hit.normal.x != 0 && Mathf.Abs(delta.x) < Mathf.Abs(adjust.x))
                {
                    adjust.x = delta.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(delta.y) < Mathf.Abs(adjust.y))
                {
                    adjust.y = delta.y;
                }
            }

            if ((corners & CornerTest.topLeft) == CornerTest.topLeft
                && Physics.Raycast(_collidable.BoundingBox.TopLeft, adjustment, out hit, distance, platformLayerMask))
            {
                var delta = (Vector2)hit.point - _collidable.BoundingBox.TopLeft;
                if (hit.normal.x != 0 && Mathf.Abs(delta.x) < Mathf.Abs(adjust.x))
                {
                    adjust.x = delta.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(delta.y) < Mathf.Abs(adjust.y))
                {
                    adjust.y = delta.y;
                }
            }

            if ((corners & CornerTest.bottomLeft) == CornerTest.bottomLeft
                && Physics.Raycast(_collidable.BoundingBox.BottomLeft, adjustment, out hit, distance, platformLayerMask))
            {
                var delta = (Vector2)hit.point - _collidable.BoundingBox.BottomLeft;
                if (hit.normal.x != 0 && Mathf.Abs(delta.x) < Mathf.Abs(adjust.x))
                {
                    adjust.x = delta.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(delta.y) < Mathf.Abs(adjust.y))
                {
                    adjust.y = delta.y;
                }
            }
            if ((corners & CornerTest.bottomRight) == CornerTest.bottomRight
                && Physics.Raycast(_collidable.BoundingBox.BottomRight, adjustment, out hit, distance, platformLayerMask))
            {
                var delta = (Vector2)hit.point - _collidable.BoundingBox.BottomRight;
                if (hit.normal.x != 0 && Mathf.Abs(delta.x) < Mathf.Abs(adjust.x))
                {
                    adjust.x = delta.x;
                }
                if (hit.normal.y != 0 && Mathf.Abs(delta.y) < Mathf.Abs(adjust.y))
                {
                    adjust.y = delta.y;
                }
            }
        }

        // Raycast hits never reach colliding, so they leave the contact set unchanged.
        if (colliding.Count > 0)
        {
            _collidingPlatforms = colliding;
        }

        VerticalBlocking = vertBlock;
        _collidable.Position += adjust;
    }


    /// <summary>
    /// Returns the signed distance of the box side past a platform's side face, trying the left
    /// face first. A face counts only while the box bottom is under the platform top, so a box
    /// standing on a platform is not pushed sideways; returns 0 when no face applies.
    /// </summary>
    public float ClampToHorizontalEdge(Platform platform)
    {
        if (NearLeftEdge(platform) && BelowTop(platform))
        {
            return DistanceToPlatformLeftEdge(platform);
        }
        else if (NearRightEdge(platform) && BelowTop(platform))
        {
            return DistanceToPlatformRightEdge(platform);
        }
        return 0;
    }
    /// <summary>
    /// Returns the box bottom's offset from the platform top when that top is near and the box is
    /// not fully beside the platform, otherwise the box top's offset from the platform bottom when
    /// near; returns 0 when neither applies.
    /// </summary>
    public float ClampToVerticalEdge(Platform platform)
    {
        if (NearTop(platform) && !PastEdge(platform))
        {
            return DistanceToPlatformTop(platform);
        }
        else if (NearBottom(platform))
        {
            return DistanceToPlatformBottom(platform);
        }
        return 0;
    }

    public bool NearRightEdge(Platform platform)
    {
        return Mathf.Abs(DistanceToPlatformRightEdge(platform)) < Tolerence();
    }
    public bool NearLeftEdge(Platform platform)
    {
        return Mathf.Abs(DistanceToPlatformLeftEdge(platform)) < Tolerence();
    }
    public bool NearEdge(Platform platform)
    {
        return NearRightEdge(platform) || NearLeftEdge(platform);
    }
    public bool PastEdge(Platform platform)
    {
        return PastLeftEdge(platform) || PastRightEdge(platform);
    }

    /// <summary>
    /// Also true when the contact set is empty.
    /// </summary>
    public bool PastEdge()
    {
        foreach (Platform platform in _collidingPlatforms)
        {
            if (!PastEdge(platform))
            {
                return false;
            }
        }
        return true;
    }

    public bool PastLeftEdge(Platform platform)
    {
        return _collidable.BoundingBox.Right < platform.Rectangle.Left;
    }

    public bool PastRightEdge(Platform platform)
    {
        return _collidable.BoundingBox.Left > platform.Rectangle.Right;
    }

    /// <summary>
    /// Mathf.Approximately only matches a box that sits flush against the face, as the clamps in
    /// ApplyMovement place it, not one that is merely close.
    /// </summary>
    public bool OnRightEdge(Platform platform)
    {
        return Mathf.Approximately(_collidable.BoundingBox.Left, platform.Rectangle.Right);
    }
    public bool OnRightEdge()
    {
        return AgainstRightEdgeOfPlatform() != null;
    }
    /// <summary>
    /// Returns the first platform in the contact set whose right face touches the box's left side.
    /// </summary>
    public Platform AgainstRightEdgeOfPlatform()
    {
        foreach (var platform in _collidingPlatforms)
        {
            if (OnRightEdge(platform))
            {
                return platform;
            }
        }
        return null;
    }

    public bool OnLeftEdge(Platform platform)
    {
        return Mathf.Approximately(_collidable.BoundingBox.Right, platform.Rectangle.Left);
    }
    public bool OnLeftEdge()
    {
        return OnLeftEdgeOfPlatform() != null;
    }
    public Platform OnLeftEdgeOfPlatform()
    {
        foreach (var platform in _collidingPlatforms)
        {
            if (OnLeftEdge(platform))
            {
                return platform;
            }
        }
        return null;
    }

    private float DistanceToPlatformRightEdge(Platform platform)
    {
        return _collidable.BoundingBox.Left - platform.Rectangle.Right;
    }

    /// <summary>
    /// Negative while the box's right side is still left of the platform's left face, with the gap
    /// as its magnitude.
    /// </summary>
    private float DistanceToPlatformLeftEdge(Platform platform)
    {
        return _collidable.BoundingBox.Right - platform.Rectangle.Left;
    }

    public bool NearTop(Platform platform)
    {
        return Mathf.Abs(DistanceToPlatformTop(platform)) < Tolerence();
    }

    public bool NearBottom(Platform platform)
    {
        return Mathf.Abs(DistanceToPlatformBottom(platform)) < Tolerence();
    }

    public bool OnTop()
    {
        return OnTopOfPlatform() != null;
    }
    /// <summary>
    /// Returns the first contact whose top equals the box bottom, as after a step-up or a downward
    /// clamp.
    /// </summary>
    public Platform OnTopOfPlatform()
    {
        foreach (Platform platform in _collidingPlatforms)
        {
            if (Mathf.Approximately(_collidable.BoundingBox.Bottom, platform.Rectangle.Top))
            {
                return platform;
            }
        }
        return null;
    }

    public Platform OnBottomOfPlatform()
    {
        foreach (Platform platform in _collidingPlatforms)
        {
            if (Mathf.Approximately(_collidable.BoundingBox.Top, platform.Rectangle.Bottom))
            {
                return platform;
            }
        }
        return null;
    }


    public bool CheckOnBottom(Platform platform)
    {
        return Mathf.Approximately(_collidable.BoundingBox.Top, platform.Rectangle.Bottom);
    }

    public bool CheckOnBottom()
    {
        foreach (Platform platform in _collidingPlatforms)
        {
            if (CheckOnBottom(platform))
            {
                return true;
            }
        }
        return false;
    }

    public bool BelowTop(Platform platform)
    {
        return _collidable.BoundingBox.Bottom < platform.Rectangle.Top;
    }

    public bool BelowBottom(Platform platform)
    {
        return _collidable.BoundingBox.Top < platform.Rectangle.Bottom;
    }

    /// <summary>
    /// True when no contact has its top above the box bottom, including when the contact set is
    /// empty.
    /// </summary>
    public bool AboveTop()
    {
        foreach (Platform platform in _collidingPlatforms)
        {
            if (_collidable.BoundingBox.Bottom < platform.Rectangle.Top)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Negative while the box bottom is below the platform top; ApplyMovement negates it to lift
    /// the box.
    /// </summary>
    private float DistanceToPlatformTop(Platform platform)
    {
        return _collidable.BoundingBox.Bottom - platform.Rectangle.Top;
    }

    private float DistanceToPlatformBottom(Platform platform)
    {
        return _collidable.BoundingBox.Top - platform.Rectangle.Bottom;
    }

    private float Tolerence()
    {
        return _collidable.BoundingBox.Size.x * ClosenessFactor;
    }

    /// <summary>
    /// True when the box is flush against a side face of a climbable platform in the contact set.
    /// </summary>
    public bool ClimbablePlatform()
    {
        foreach (Platform platform in _collidingPlatforms)
        {
            if (platform.isClimbable())
            {
                if (OnRightEdge(platform) || OnLeftEdge(platform))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public Platform CeilingClimbablePlatform()
    {
        foreach (Platform platform in _collidingPlatforms)
        {
            if (platform.IsCeilingClimbable() && CheckOnBottom(platform))
            {
                return platform;
            }
        }
        return null;
    }

    /// <summary>
    /// Equality of a Platform compares the wrapped GameObject, so a separately created wrapper for
    /// the same object still matches.
    /// </summary>
    public bool IsColliding(Platform p)
    {
        return _collidingPlatforms.Contains(p);
    }

    /// <summary>
    /// Casts up only from the two top corners; anything between them is not tested.
    /// </summary>
    public bool RaycastCheckClearanceAbove(float distance)
    {
        if (Physics.Raycast(_collidable.BoundingBox.TopLeft, Vector3.up, distance, platformLayerMask)
            || Physics.Raycast(_collidable.BoundingBox.TopRight, Vector3.up, distance, platformLayerMask))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the shorter hit distance of the horizontal casts from the top-centre and
    /// bottom-centre points, or distance when neither hits. Example: top hit at 1.5, bottom hit at
    /// 0.8, distance 3, result 0.8. With no platforms in the collidable's collection, there is no
    /// mask, so it returns distance without casting.
    /// </summary>
    public float RaycastGetHroizontalClearanceFromMiddle(float distance, PlayerDirection direction)
    {
        var enumerator = _collidable.Platforms.GetEnumerator();
        if (enumerator.MoveNext())
        {
            RaycastHit hit;
            int sign = (direction == PlayerDirection.Left) ? -1 : 1;
            var layerMask = 1 << enumerator.Current.Collider.gameObject.layer;

            if (Physics.Raycast(_collidable.BoundingBox.TopCenter, sign * Vector3.right, out hit, distance, layerMask))
            {
                float clearance = hit.distance;
                if (Physics.Raycast(_collidable.BoundingBox.BottomCenter, sign * Vector3.right, out hit, distance, layerMask))
                {
                    return Mathf.Min(clearance, hit.distance);
                }
                else
                {
                    return clearance;
                }
            }
            else
            {
                if (Physics.Raycast(_collidable.BoundingBox.BottomCenter, sign * Vector3.right, out hit, distance, layerMask))
                {
                    return hit.distance;
                }
                return distance;
            }
        }
        return distance;
    }

    /// <summary>
    /// Vector2.Angle is unsigned, so a move counts as horizontal within 10 degrees of either +x or
    /// -x; (1, 0.1), at about 5.7 degrees, qualifies.
    /// </summary>
    private static bool NearlyHorizontal(Vector2 v)
    {
        return Mathf.Abs(Vector2.Angle(Vector2.right, v)) < consideredHorizontal || Mathf.Abs(Vector2.Angle(-Vector2.right, v)) < consideredHorizontal;
    }
}
