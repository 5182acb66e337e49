/*
 * Represents an infinite line through two points using a unit direction, and finds the point on it
 * nearest to another such line.
 */
namespace SurfaceOptimization
{
    internal class TwoPointsLine
    {
        private Point3 _startPoint;
        private Point3 _endPoint;
        private Point3 _direction;

        public TwoPointsLine(Point3 pointA, Point3 pointB)
        {
            _startPoint = pointA;
            _endPoint = pointB;
            // Identical points give a zero-length direction, so the line is undefined.
            _direction = (_endPoint - _startPoint).Normalize();
        }

        public Point3 ClosestPoint(TwoPointsLine otherLine)
        {
            var r = _startPoint - otherLine._startPoint;
            var a = Point3.Dot(_direction, _direction);
            var b = Point3.Dot(_direction, otherLine._direction);
            var c = Point3.Dot(otherLine._direction, otherLine._direction);
            var f = Point3.Dot(_direction, r);
            var e = Point3.Dot(otherLine._direction, r);
            // Both directions are unit length, so a = c = 1 and denom = 1 − b², which is zero only
            // when the lines are parallel.
            var denom = a*c - b*b;
            if (denom == 0) return null;
            
            // s is the distance along this line from its start point; for perpendicular lines b =
            // 0, which gives s = −f.
            var s = (b*e - c*f)/denom;
            return _startPoint + s*_direction;
        }
    }
}
