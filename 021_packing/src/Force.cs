/*
 * A point source with a signed strength that Circle.CalculateForce turns into a pull or push;
 * CompareStrenght sorts strongest first.
 */
namespace packing
{
    internal class Force
    {
        internal Point3 origin;

        internal double amount;

        public Force(Point3 _pos, double _amount)
        {
            origin = _pos;
            amount = _amount;
        }

        public static int CompareStrenght(Force f1, Force f2)
        {
            if (f1.amount < f2.amount) return 1;
            if (f1.amount > f2.amount) return -1;
            return 0;
        }
    }
}
