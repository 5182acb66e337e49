/*
 * An unordered pair of circles: equality ignores which end is which. Circle defines no ==
 * operator, so ends are compared by reference, not by id.
 */
using System;
namespace packing
{
    internal class Spring
    {
        private Circle c1;

        private Circle c2;

        public Spring(Circle _c1, Circle _c2)
        {
            c1 = _c1;
            c2 = _c2;
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Spring spr = obj as Spring;
            if ((Object)spr == null)
            {
                return false;
            }

            return (spr.c1 == c1 && spr.c2 == c2) || (spr.c1 == c2 && spr.c2 == c1);
        }

        public bool Equals(Spring s)
        {
            if ((object)s == null)
            {
                return false;
            }

            return (c1 == s.c1 && c2 == s.c2) || (c1 == s.c2 && c2 == s.c1);
        }

        public override int GetHashCode()
        {
            // Addition binds tighter than ^, so this is (h1 + 2) ^ (h2 + 2). That value is
            // symmetric in the two circles, which matches the order-insensitive Equals.
            return c1.GetHashCode() + 2 ^ c2.GetHashCode() + 2;
        }
    }
}
