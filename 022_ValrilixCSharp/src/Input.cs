/*
 * Defines the update modes and value kinds for a controller input, and the Input record that holds
 * one named, typed value alongside its default. Controller.AddInput builds each Input. The
 * constructor picks Val and DefaultVal from Typ, falling back to a per-type default when the given
 * default has the wrong runtime type. Getters cast Val when Typ matches the requested kind and
 * otherwise return DefaultVal cast to that kind; setters overwrite Val without checking Typ.
 */
using System;

namespace ValrilixCSharp
{
    using ValrilixMath;

    /// <summary>
    /// ByController makes Controller.AddInput set NeedsUpdate on the controller.
    /// </summary>
    public enum UpdateMethod
    { 
        Always=1,
        ByController=2
    }
    //Types Scalar=1, Vector=2, Matrix=3, Boolean= 4, Object=5, Text=6
    public enum ValriLixTypes : int
    {
        /// <summary>
        /// Values start at 1 and are stored in Input.Typ as plain ints, so every comparison in
        /// Input casts the enum member to int.
        /// </summary>
        Scalar = 1,
        Vector = 2,
        Matrix = 3,
        Boolean = 4,
        Objetc = 5,
        Text = 6
    }

    public class Input
    {
        public string Name;
        public int Typ;
        public object Val;
        public object DefaultVal;

        /// <summary>
        /// Stored as an int; the initializer is overwritten by the constructor's argument.
        /// </summary>
        public int UpdateMethod = (int)ValrilixCSharp.UpdateMethod.Always;

        public Input(string name, int typ, object defaultValue, UpdateMethod updateMethod)
        {
            Name = name;
            Typ = typ;
            this.UpdateMethod = (int)updateMethod;

            // A Typ outside 1 to 6 matches no case and leaves Val and DefaultVal null. Each case
            // stores the same value in both fields. For example, a Scalar given the int 5 rather
            // than a double starts at 0.0, because the is-check tests the exact runtime type.
            switch (Typ)
            {
                case (int)ValriLixTypes.Scalar:
                    if (defaultValue is double)
                        Val = DefaultVal = defaultValue;
                    else//default to 0
                        Val = DefaultVal = 0.0;//default value
                    break;
                case (int)ValriLixTypes.Vector:
                    if (defaultValue is Vector3D)
                        Val = DefaultVal = defaultValue;
                    else// default to Origin
                        Val = DefaultVal=new Vector3D(0, 0, 0);
                    break;
                case (int)ValriLixTypes.Matrix:
                    if (defaultValue is TransformMatrix)
                        Val = DefaultVal = defaultValue;
                    else//default to Identity matrix
                        Val =DefaultVal= new TransformMatrix();
                    break;
                case (int)ValriLixTypes.Boolean:
                    if (defaultValue is bool)
                        Val = DefaultVal = defaultValue;
                    else//default to true
                        Val =DefaultVal= true;
                    break;
                // Both branches give the same result: any default, null included, is kept as it
                // is.
                case (int)ValriLixTypes.Objetc:
                    if (defaultValue != null)
                        Val = DefaultVal = defaultValue;
                    else
                        Val =DefaultVal= null;
                    break;
                case (int)ValriLixTypes.Text:
                    if (defaultValue is string)
                        Val = DefaultVal = defaultValue;
                    else
                        Val =DefaultVal= "";
                    break;
            }
        }

        /// <summary>
        /// For a Scalar input, Val is unboxed as a double, so Val must still hold a boxed double,
        /// as SetDouble and Controller.SetInput store. For any other Typ, DefaultVal is cast to
        /// double instead.
        /// </summary>
        public double GetValueAsDouble()
        {
            if (Typ == (int)ValriLixTypes.Scalar)
                return (double)Val;
            else
                return (double)DefaultVal;
        }
        public Vector3D GetValueAsVector3D()
        {
            if (Typ == (int)ValriLixTypes.Vector)
                return (Vector3D)Val;
            else
                return (Vector3D)DefaultVal;
        }
        public TransformMatrix GetValueAsTransformation()
        {
            if (Typ == (int)ValriLixTypes.Matrix)
                return (TransformMatrix)Val;
            else
                return (TransformMatrix)DefaultVal;
        }
        public bool GetValueAsBoolean()
        {
            if (Typ == (int)ValriLixTypes.Boolean)
                return (bool)Val;
            else
                return (bool)DefaultVal;
        }

        public object GetValueAsObject()
        {
            if (Typ == (int)ValriLixTypes.Objetc)
                return Val;
            else
                return DefaultVal;
        }

        public string GetValueAsText()
        {
            if (Typ == (int)ValriLixTypes.Text)
                return (string)Val;
            else
                return (string)DefaultVal;
        }

        /// <summary>
        /// For Object and Text a null Val reads as an empty string.
        /// </summary>
        public override string ToString()
        {
            // Val is cast to the kind named by Typ, so this assumes Val was set through the
            // matching setter. Boolean prints fixed "True" or "False" text.
            switch(Typ)
            {
                case (int)ValriLixTypes.Scalar:
                    return ((double)Val).ToString();
                case (int)ValriLixTypes.Vector:
                    return ((Vector3D)Val).ToString();
                case (int)ValriLixTypes.Matrix:
                    return ((TransformMatrix)Val).ToString();
                case (int)ValriLixTypes.Boolean:
                    return (((bool)Val) == true) ? "True" : "False";
                default:
                    return Val == null ? "" : Val.ToString();
            }
        }


        public string GetDefaultAsString()
        {
            return DefaultVal == null ? "" : DefaultVal.ToString();
        }

        public void SetDouble(double d)
        {
            Val = d;
        }

        public void SetVector(double x, double y, double z)
        {
            Val = new Vector3D(x, y, z);
        }

        /// <summary>
        /// Arguments are passed on grouped by axis rather than by row: all x components first, then
        /// y, then z, with a final false flag.
        /// </summary>
        public void SetMatrix(double row1_x, double row1_y, double row1_z,
            double row2_x, double row2_y, double row2_z,
            double row3_x, double row3_y, double row3_z,
            double row4_x, double row4_y, double row4_z)
        {
            Val = TransformMatrix.SetTransformMatrix(row1_x, row2_x, row3_x, row4_x,
                row1_y, row2_y, row3_y, row4_y,
                row1_z, row2_z, row3_z, row4_z,false);
        }

        public void SetBoolean(bool b)
        {
            Val = b;
        }

        public void SetObject(object o)
        {
            Val = o;
        }
        public void SetText(string s)
        {
            Val = s;
        }
    }
}
