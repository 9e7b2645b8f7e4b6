/*
 * Computes layout values for one radial menu item from the start angle and width of its sector.
 * BaseCalulations snaps the start angle to a sector index and decides whether the ring is
 * half-shifted. It takes size limits from the ComputeX and ComputeY step tables. It then passes
 * the index through CalculateCurrentSide and CalculateCurrentIndexForCompute to get the item's
 * signed offset within the right or left half of the ring. The other helpers are standalone
 * geometry: a point-in-circle test, a line/circle intersection, and a polar-to-screen conversion
 * that BaseCalulations uses for the sector's central point.
 */
using RadialMenu.Controls;
using System;
using System.Windows;

namespace reWASDCommon.Infrastructure.RadialMenu.Utils
{
    public static  class RadialMenuItemCalculations
    {
        public static void BaseCalulations(RadialMenuItem item, double centerX, double centerY,
            double angleStart, double angleDelta, double radius, double normalRadius,  out double limit,
            out double coefWidth, out Point computeCentralPoint, out int rightSideNum, out bool isLeftSide,
            out double currentItemIndexForCompute)
        {
            // Outputs are set before the null guard, so the early return still leaves every out
            // value at zero, false or an empty point.
            limit = 0;
            coefWidth = 0;
            computeCentralPoint = new Point();
            rightSideNum = 0;
            isLeftSide = false;
            currentItemIndexForCompute = 0;
            if (item == null
                || item.RadialMenu == null
                || item.RadialMenu.Items == null)
            {
                return;
            }

            // A submenu counts how many sectors of width angleDelta fill a full turn, e.g.
            // angleDelta 50 gives ceil(7.2) = 8; a top-level menu uses one sector per item.
            var sectorsCount = item.RadialMenu.IsSubMenu
                ? (int)Math.Ceiling(360 / angleDelta)
                : item.RadialMenu.Items.Count;

            // Folds any angle into [0, 360): -30 gives (-30 + 360) % 360 = 330, and 725 gives 5.
            var normalizedAngleStart = (angleStart % 360 + 360) % 360;
            // Snaps the angle to the nearest sector boundary; the tiny added value lifts quotients
            // that float error left just below a half onto the rounded-up side. Example: 350 with
            // angleDelta 90 gives 3.89, rounded to 4.
            var itemIndex = (int)Math.Round(normalizedAngleStart / angleDelta + 1e-7f, MidpointRounding.AwayFromZero);
            // Wraps the index into 0..sectorsCount-1, so that 4 becomes sector 0 in a 4-sector
            // ring.
            itemIndex = (itemIndex % sectorsCount + sectorsCount) % sectorsCount;
            var itemAngleStart = ((itemIndex * angleDelta % 360) + 360) % 360;
#pragma warning disable IDE0045 // Преобразовать в выражение с условным оператором 
            // A submenu detects the half shift instead of reading it from the menu; it holds when
            // the start angle lies half a sector before the snapped boundary. Example: angleDelta
            // 60, angleStart 30 gives index 1, itemAngleStart 60, and 1 >= 0.5 + 0.5, so true;
            // angleStart 0 gives index 0 and fails.
            bool isHalfShiftedVisual = item.RadialMenu.IsSubMenu
                    ? normalizedAngleStart <= itemAngleStart && itemIndex >= normalizedAngleStart / angleDelta + .5
                    : item.RadialMenu.HalfShiftedItems;
#pragma warning restore IDE0045 // Преобразовать в выражение с условным оператором

            double cp, margin;
            // Both terms scale with SizeParam; a submenu lowers cp and widens margin by fixed
            // scaled amounts. Example: 6 sectors, SizeParam 1, submenu: cp = 30 - 35 = -5, margin
            // = 40 + 15 = 55.
            cp = ComputeY(sectorsCount) * item.SizeParam;
            margin = ComputeX(sectorsCount) * item.SizeParam;
            if (item.RadialMenu.IsSubMenu)
            {
                cp -= 35 * item.SizeParam;
                margin += 15 * item.SizeParam;
            }
            coefWidth = margin;
            // With that submenu and normalRadius 100, limit = 200 - 10 = 190; a top-level 6-item
            // menu gives 200 + 60 = 260.
            limit = normalRadius * 2 + 2 * cp;
            // The raw angleStart works here because sine and cosine repeat every 360 degrees.
            computeCentralPoint = ComputeCartesianCoordinate(new Point(centerX, centerY),
                angleStart + angleDelta / 2, normalRadius);
            
            int leftSideNum;
            CalculateCurrentSide(out rightSideNum, out isLeftSide, (int)sectorsCount, itemIndex, isHalfShiftedVisual, out leftSideNum);

            var itemIndexForCompute = itemIndex;

            bool isEvenRightSide = rightSideNum % 2 == 0;
            bool isEvenLeftSide = leftSideNum % 2 == 0;
            currentItemIndexForCompute = CalculateCurrentIndexForCompute(rightSideNum, isLeftSide, (int)sectorsCount, itemIndex,
                isHalfShiftedVisual, itemIndexForCompute, isEvenRightSide, isEvenLeftSide);
        }

        /// <summary>
        /// Splits the ring into a right half, indices 0..rightSideNum-1, and a left half holding
        /// the rest. Normally the right half takes the extra sector of an odd count (5 gives 3 and
        /// 2); a half-shifted even ring gives the right half one more than half (6 gives 4 and 2).
        /// </summary>
        private static void CalculateCurrentSide(out int rightSideNum, out bool isLeftSide, 
            int sectorsCount, int itemIndex, bool isHalfShiftedVisual, out int leftSideNum)
        {
            if (!isHalfShiftedVisual)
            {
                rightSideNum = (int)Math.Ceiling(sectorsCount / (float)2);
                leftSideNum = sectorsCount - rightSideNum;
            }
            else
            {
                if (sectorsCount % 2 == 0)
                {
                    rightSideNum = sectorsCount / 2 + 1;
                    leftSideNum = sectorsCount - rightSideNum;
                }
                else
                {
                    rightSideNum = (int)Math.Ceiling(sectorsCount / (float)2);
                    leftSideNum = sectorsCount - rightSideNum;
                }
            }

            isLeftSide = itemIndex >= rightSideNum;
        }

        /// <summary>
        /// Returns the item's signed offset from the centre of its half. Offsets rise with the
        /// index on the right half and fall on the left, so the two halves count in opposite
        /// directions.
        /// </summary>
        private static double CalculateCurrentIndexForCompute(int rightSideNum, bool isLeftSide, int sectorsCount, 
            int itemIndex, bool isHalfShiftedVisual,
            int itemIndexForCompute, bool isEvenRightSide, bool isEvenLeftSide)
        {
            int eq1 = 0, eq2 = 0;
			double currentItemIndexForCompute;
            if (!isLeftSide)
            {
                if (isEvenRightSide)
                {
                    var rightEdgeIndex = (rightSideNum - 1) / 2f;
                    // Three sectors always land here, because both split rules give a right half
                    // of 2, so a fixed table replaces the formula; the left branch repeats it.
                    if (sectorsCount == 3)
                    {
                        if (isHalfShiftedVisual)
                        {
                            if (itemIndex == 0)
                            {
                                currentItemIndexForCompute = -0.5;
                            }
                            else
                            {
                                currentItemIndexForCompute = 0;
                            }
                        }
                        else
                        {
                            if (itemIndex == 0 || itemIndex == 2)
                            {
                                currentItemIndexForCompute = 0;
                            }
                            else
                            {
                                currentItemIndexForCompute = 0.5;
                            }
                        }
                    }
                    else
                    {
                        // rightEdgeIndex is the midpoint between the two central items, and each
                        // item sits a half step from it. Example: rightSideNum 4 gives 1.5, eq1 1,
                        // eq2 2, and indices 0 to 3 map to -1.5, -0.5, 0.5, 1.5.
                        eq1 = (int)Math.Floor(rightEdgeIndex);
                        eq2 = (int)Math.Ceiling(rightEdgeIndex);
                        if (itemIndexForCompute < rightEdgeIndex)
                        {
                            currentItemIndexForCompute = -(eq1 - itemIndexForCompute) - 0.5;
                        }
                        else
                        {
                            currentItemIndexForCompute = -(eq2 - itemIndexForCompute) + 0.5;
                        }

                        if (itemIndexForCompute == eq1)
                        {
                            currentItemIndexForCompute = -0.5;
                        }
                        if (itemIndexForCompute == eq1 && sectorsCount == 3)
                        {
                            currentItemIndexForCompute = 0;
                        }
                        if (itemIndexForCompute == eq2)
                        {
                            currentItemIndexForCompute = 0.5;
                        }
                    }
                }
                else
                {
                    // Odd right half: eq1 is the middle index and offsets are whole numbers, so
                    // rightSideNum 3 maps indices 0, 1, 2 to -1, 0, 1.
                    eq1 = (rightSideNum - 1) / 2;
                    currentItemIndexForCompute = -(eq1 - itemIndexForCompute);
                }
            }
            else
            {
                if (isEvenRightSide)
                {
                    var rightEdgeIndex = (rightSideNum - 1) / 2f;
                    if (sectorsCount == 3)
                    {
                        if (isHalfShiftedVisual)
                        {
                            if (itemIndex == 0)
                            {
                                currentItemIndexForCompute = -0.5;
                            }
                            else
                            {
                                currentItemIndexForCompute = 0;
                            }
                        }
                        else
                        {
                            if (itemIndex == 0 || itemIndex == 2)
                            {
                                currentItemIndexForCompute = 0;
                            }
                            else
                            {
                                currentItemIndexForCompute = 0.5;
                            }
                        }
                    }
                    else
                    {
                        // eq1 and eq2 are the two central left-half indices, then moved by one for
                        // left-half parity and half shift. Example: 8 sectors, not shifted:
                        // rightSideNum 4, eq1 6, eq2 5, and indices 4 to 7 map to 1.5, 0.5, -0.5,
                        // -1.5.
                        eq1 = (int)Math.Floor(rightEdgeIndex) + rightSideNum + 1;
                        eq2 = (int)Math.Ceiling(rightEdgeIndex) + rightSideNum - 1;

                        if (!isEvenLeftSide)
                        {
                            eq1--;
                            eq2--;
                            if (isHalfShiftedVisual)
                            {
                                eq1++;
                                eq2++;
                            }
                        }
                        else
                        {
                            if (isHalfShiftedVisual)
                            {
                                eq1--;
                                eq2--;
                            }
                        }

                        if (itemIndexForCompute > eq1)
                        {
                            currentItemIndexForCompute = (eq1 - itemIndexForCompute) - 0.5;
                        }
                        else
                        {
                            currentItemIndexForCompute = (eq2 - itemIndexForCompute) + 0.5;
                        }

                        if (itemIndexForCompute == eq1)
                        {
                            currentItemIndexForCompute = -0.5;
                        }
                        if (itemIndexForCompute == eq1 && sectorsCount == 3)
                        {
                            currentItemIndexForCompute = 0;
                        }
                        if (itemIndexForCompute == eq2)
                        {
                            currentItemIndexForCompute = 0.5;
                        }
                    }
                }
                else
                {
                    // eq1 is the left half's middle index, nudged by parity and half shift.
                    // Example: 6 sectors, not shifted: rightSideNum 3, eq1 4, so indices 3, 4, 5
                    // map to 1, 0, -1.
                    eq1 = (rightSideNum - 1) / 2 + rightSideNum;

                    if (isHalfShiftedVisual)
                        eq1--;

                    if (isEvenLeftSide && isHalfShiftedVisual)
                        eq1++;

                    if (isEvenLeftSide && !isHalfShiftedVisual)
                        eq1--;

                    currentItemIndexForCompute = (eq1 - itemIndexForCompute);
                }
            }

            return currentItemIndexForCompute;
        }




        /// <summary>
        /// A point exactly on the circle counts as inside.
        /// </summary>
        public static bool IsPointInsideCircle(Point point, Point circleCenter, double radius)
        {
            return Math.Sqrt(Math.Pow(point.X - circleCenter.X, 2) + Math.Pow(point.Y - circleCenter.Y, 2)) <= radius;
        }

        /// <summary>
        /// Step table for the cp term in BaseCalulations; counts above 16 fall through to 0.
        /// </summary>
        public static int ComputeY(double n)
        {
            if (n <= 7)
                return 30;
            if (n <= 11)
                return 40;
            if (n <= 16)
                return 50;
            return 0;
        }
        /// <summary>
        /// Returns the line/circle intersection nearest lineStart, rounded to whole pixels, or null
        /// if there is none. A vertical line is solved directly at its X coordinate.
        /// </summary>
        public static  Point? FindIntersectionPoint(Point lineStart, Point lineEnd, Point circleCenter, double radius)
        {
            if (lineEnd.X == lineStart.X)
            {
                // Solves the circle equation at the line's fixed x, so rest is negative when the
                // line misses. Example: x 3, centre (0,0), radius 5: rest 16, candidates y 4 and
                // -4; on a tie, y 4 wins.
                double dx = lineStart.X - circleCenter.X;
                double rest = radius * radius - dx * dx;
                if (rest < 0)
                {
                    return null;
                }
                double yA = circleCenter.Y + Math.Sqrt(rest);
                double yB = circleCenter.Y - Math.Sqrt(rest);
                double yNear = Math.Abs(yB - lineStart.Y) < Math.Abs(yA - lineStart.Y) ? yB : yA;
                return new Point((int)Math.Round(lineStart.X), (int)Math.Round(yNear));
            }

            // Substitutes y = slope*x + intercept into the circle equation to get a*x^2 + b*x + c
            // = 0. The line counts as unbounded, so crossings beyond lineEnd or behind lineStart
            // are also found.
            double slopeValue = (lineEnd.Y - lineStart.Y) / (lineEnd.X - lineStart.X);
            double yInterceptValue = lineStart.Y - slopeValue * lineStart.X;

            double a = 1 + slopeValue * slopeValue;
            double b = -2 * circleCenter.X + 2 * slopeValue * (yInterceptValue - circleCenter.Y);
            double c = circleCenter.X * circleCenter.X + (yInterceptValue - circleCenter.Y) * (yInterceptValue - circleCenter.Y) - radius * radius;

            double discriminant = b * b - 4 * a * c;

            if (discriminant < 0)
            {
                return null;
            }
            else if (discriminant == 0)
            {
                double x1 = -b / (2 * a);
                double y1 = slopeValue * x1 + yInterceptValue;
                return new Point((int)Math.Round(x1), (int)Math.Round(y1));
            }
            else
            {
                // Example: line (0,0) to (10,0), centre (5,0), radius 2: a 1, b -10, c 21,
                // discriminant 16, roots 7 and 3, so (3,0) is returned.
                double x1 = (-b + Math.Sqrt(discriminant)) / (2 * a);
                double y1 = slopeValue * x1 + yInterceptValue;

                double x2 = (-b - Math.Sqrt(discriminant)) / (2 * a);
                double y2 = slopeValue * x2 + yInterceptValue;

                Point point1 = new Point((int)Math.Round(x1), (int)Math.Round(y1));
                Point point2 = new Point((int)Math.Round(x2), (int)Math.Round(y2));

                double distance1 = Math.Sqrt(Math.Pow(point1.X - lineStart.X, 2) + Math.Pow(point1.Y - lineStart.Y, 2));

                var result = point1;

                double distance2 = Math.Sqrt(Math.Pow(point2.X - lineStart.X, 2) + Math.Pow(point2.Y - lineStart.Y, 2));
                // Distances use the rounded points; on a tie, point1 (the +sqrt root) is kept.
                if (distance2 < distance1)
                {
                    result = point2;
                }

                return result;
            }
        }


        /// <summary>
        /// Step table for the margin term in BaseCalulations: 30 up to 4 sectors, rising by 10 per
        /// step to 80 up to 16, and 0 beyond.
        /// </summary>
        public static int ComputeX(double n)
        {
            if (n <= 4)
                return 30;
            if (n <= 8)
                return 40;
            if (n <= 10)
                return 50;
            if (n <= 12)
                return 60;
            if (n <= 14)
                return 70;
            if (n <= 16)
                return 80;
            return 0;
        }

        public static Point ComputeCartesianCoordinate(Point center, double angle, double radius)
        {
            // Converts degrees to radians after subtracting 90, so angle 0 points straight up on a
            // y-down screen and angles grow clockwise. Example: centre (0,0), radius 100: angle 0
            // gives (0, -100) and angle 90 gives (100, 0).
            var apply = 0.017453292519943295 * (angle - 90);
            var x = radius * Math.Cos(apply);
            var y = radius * Math.Sin(apply);
            return new Point(x + center.X, y + center.Y);
        }
    }
}
