/*
 * Builds a triangle mesh of the surface where a user formula f(x,y,z) equals zero inside a box.
 * Run samples f on a regular grid. Any cell whose corner values change sign is split into six
 * tetrahedra, and simplex sends each one, by its corner signs, to tri (one triangle) or quad (two
 * triangles). Edge crossings come from intersect, which memoizes them per edge so neighbouring
 * tetrahedra share vertices. New points are appended to vert_array, and face_array stores 1-based
 * indices into it. The compiled formula lives in a static delegate shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValrilixMath;
using ValrilixCSharp;


namespace MathSurf
{	
	/*
	 * Implicit Surface Search Algorithm based on Plantiga/Vegter Paper
	 * https://www.sintef.no/globalassets/project/geometry-days/2011_geometryseminar.pdf
	 */	
	public  class ImplicitSurface {
		
		//bounding box
		
		Vector3D min;
		Vector3D max;
		/// <summary>
		/// Number of cells per axis, kept as doubles and cast to int in Run; 5 gives 6 grid nodes
		/// per axis.
		/// </summary>
		Vector3D inc;

		//adaptive subdivision parameters		
		double adaptive_threshhold;		
		double adaptive_angle;	
        private int precision_exponent;

        /// <summary>
        /// Root method used by intersect: 1 is a linear estimate refined by project_s along the
        /// gradient, 2 is the recursive findroot.
        /// </summary>
        private int rfm = 1;
        /// <summary>
        /// Tolerance on |f| for a point to count as on the surface; Precision_Exponent rewrites it.
        /// </summary>
        double precision = .001;
        /// <summary>
        /// Cap shared by the r_iteration and p_iteration counters.
        /// </summary>
        int maximum_iteration = 100;
        bool adaptive_subdivision = true;
        /// <summary>
        /// Depth limit that tri_adapt compares against adaptive_subdivides.
        /// </summary>
        int maximum_subdivision = 3;

        //mesh points
        public List<Vector3D> vert_array;
        /// <summary>
        /// Each entry holds three 1-based indices into vert_array, not coordinates.
        /// </summary>
        public List<Vector3D> face_array;
        
        /// <summary>
        /// Grid nodes in x-major, then y, then z order, so node (x,y,z) sits at
        /// x*(inc.y+1)*(inc.z+1) + y*(inc.z+1) + z; Run relies on this to find cell corners.
        /// </summary>
        List<implicit_point> boxNodes;
        /// <summary>
        /// Receives the highest-index corner node of each cell in which f changes sign.
        /// </summary>
        List<implicit_point> partitionNodes;

        private string formula = "x*x+y*y+z*z-4";

        /// <summary>
        /// Passed to every formula call; SetParameter fills it by 1-based index.
        /// </summary>
        public double[] parameters = new double[19];
        /// <summary>
        /// The formula text is wrapped between these two strings as the returned expression of a
        /// static method taking x, y, z and parameters, so Formula must be a single C# expression.
        /// </summary>
        private string functionPreTemplate = "public static double Function (double x,double y,double z, double[] parameters) {\n return (\n";
        private string functionPostTemplate = ");\n}";
        private string errorlog = "";

        public string ErrorLog
        {
            get { return errorlog; }
            set { this.errorlog = value; }
        }

        public string Formula
        {
            set
            { 
                // The log is cleared and the text stored before compiling. xyz is replaced only
                // when compilation reports no errors, so after a failed compile the previous
                // delegate stays in use while formula already holds the new text.
                this.ErrorLog = "";
                this.formula = value;
                ValrilixCSharp.FunctionCreator cr = new ValrilixCSharp.FunctionCreator(functionPreTemplate + formula + functionPostTemplate);
                if (cr.Errors.Count() == 0)
                {
                    xyz = (Func<double, double, double,double[], double>)Delegate.CreateDelegate (typeof(Func<double, double, double, double[],double>), cr.definition);
                }
                else
                    ErrorLog += cr.Errors;
            }
            get
            { return this.formula; }
        }

        public int Precision_Exponent
        {
            get { return this.precision_exponent; }
            set
            {
                // Values outside 1..6 are ignored; for example 3 gives precision 0.001.
                if (value > 0 && value < 7)
                {
                    this.precision_exponent = value;
                    precision = Math.Pow(10.0, -precision_exponent);
                }
            }
        }

        public double AdaptiveAngle
        {
            get { return adaptive_angle; }
            set
            {
                // Angles outside the open range 1..45 degrees are ignored; 30 gives a threshold of
                // about 0.866.
                if (value > 1.0 && value < 45.0)
                {
                    this.adaptive_angle = value;
                    this.adaptive_threshhold = Math.Cos((adaptive_angle * Math.PI) / 180.0);
                }
            }
        }

        public int RFM
        {
            get { return rfm; }
            // Any value other than 1 or 2 is ignored.
            set { if (value == 1 || value == 2) rfm = value; }
        }

        public bool AdaptiveSubdivision
        {
            get { return adaptive_subdivision; }
            set { this.adaptive_subdivision = value; }
        }

        public int MaximumSubdivision
        {
            get { return this.maximum_subdivision; }
            // Values outside 1..10 are ignored.
            set { if (value >= 1 && value <= 10) this.maximum_subdivision = value; }
        }

        public int MaximumIteration
        {
            get { return maximum_iteration; }
            set { maximum_iteration = value; }
        }

        /// <summary>
        /// Fourth-order central difference with h = 0.01 on each axis: (8f(+h) - 8f(-h) + f(-2h) -
        /// f(+2h)) / 12h, twelve formula calls in all. For f = x*x+y*y+z*z-4 at (1,0,0) this gives
        /// (2,0,0).
        /// </summary>
        private static Vector3D f_grad(double x, double y, double z, double[] parameters)
        {
            double dv = 0.01;
            double nx = 8 * xyz(x + dv, y, z,parameters) - 8 * xyz(x - dv, y, z,parameters) + xyz(x - 2.0 * dv, y, z,parameters) - xyz(x + 2.0 * dv, y, z,parameters);
            double ny = 8 * xyz(x, y + dv, z,parameters) - 8 * xyz(x, y - dv, z,parameters) + xyz(x, y - 2.0 * dv, z,parameters) - xyz(x, y + 2.0 * dv, z,parameters);
            double nz = 8 * xyz(x, y, z + dv,parameters) - 8 * xyz(x, y, z - dv,parameters) + xyz(x, y, z - 2.0 * dv,parameters) - xyz(x, y, z + 2.0 * dv,parameters);
            return new Vector3D(nx, ny, nz) / (12.0 * dv);
        }

        int adaptive_subdivides = 0;
        int boxIndex = -1;
        /// <summary>
        /// Default grid is the cube from -2 to 2 with 5 cells per axis, matching the default
        /// formula's sphere of radius 2.
        /// </summary>
        public ImplicitSurface()
		{
            min = new Vector3D(-2, -2, -2);
            max = new Vector3D(2, 2, 2);
            inc = new Vector3D(5, 5, 5);
		}

        /// <summary>
        /// Routes a property name to its setter; unrecognised names do nothing.
        /// </summary>
        public void Set(string name, double val)
        {
            switch(name)
            {
                case "XMin":
                    this.XMin = val;
                    break;
                case "YMin":
                    this.YMin = val;
                    break;
                case "ZMin":
                    this.ZMin = val;
                    break;
                case "XMax":
                    this.XMax = val;
                    break;
                case "YMax":
                    this.YMax = val;
                    break;
                case "ZMax":
                    this.ZMax = val;
                    break;
                case "XInc":
                    this.XInc = val;
                    break;
                case "YInc":
                    this.YInc = val;
                    break;
                case "ZInc":
                    this.ZInc = val;
                    break;
            }
        }

        public double XMin
        {
            get{ return this.min.x;}
            set{ this.min.x = value;}
        }
        public double YMin
        {
            get { return this.min.y; }
            set { this.min.y = value; }
        }
        public double ZMin
        {
            get { return this.min.z; }
            set { this.min.z = value; }
        }

        public double XMax
        {
            get { return this.max.x; }
            set { this.max.x = value; }
        }
        public double YMax
        {
            get { return this.max.y; }
            set { this.max.y = value; }
        }
        public double ZMax
        {
            get { return this.max.z; }
            set { this.max.z = value; }
        }

        public double XInc
        {
            get { return this.inc.x; }
            set { this.inc.x = value; }
        }
        public double YInc
        {
            get { return this.inc.y; }
            set { this.inc.y = value; }
        }
        public double ZInc
        {
            get { return this.inc.z; }
            set { this.inc.z = value; }
        }

        public void SetParameter(double val, int index)
        {
            // The index is 1-based, so valid indices run from 1 to 19; 0 or 20 falls outside the
            // array.
            parameters[index - 1] = val;
        }

        public void SetMin(double x,double y,double z)
        {
            this.min = new Vector3D(x, y, z);
        }
        public void SetMax(double x, double y, double z)
        {
            this.max = new Vector3D(x, y, z);
        }
        public void SetIncrement(double x, double y, double z)
        {
            this.inc = new Vector3D(x, y, z);
        }
        

        /// <summary>
        /// Sample point that stores f (d) and the gradient (n) when it is created. boxindex is the
        /// grid index for grid nodes and the vert_array index for surface points. indexholder and
        /// pointholder are parallel lists that map a neighbour's boxindex to the crossing point
        /// already found on the edge to it.
        /// </summary>
        private class implicit_point
        {

            internal Vector3D p;
            internal int boxindex;
            internal List<int> indexholder;
            internal List<implicit_point> pointholder;

            internal double d;
            internal Vector3D n;

            void Initialize(double [] parameters)
            {
                indexholder = new List<int>();
                pointholder = new List<implicit_point>();
                // Every construction costs one formula call here plus twelve in f_grad.
                d = xyz(p.x, p.y, p.z,parameters);
                n = f_grad(p.x, p.y, p.z,parameters);
            }
            /// <summary>
            /// boxindex stays 0 here until a caller assigns it.
            /// </summary>
            public implicit_point(Vector3D _p, double [] parameters)
            {
                this.p = _p;                
                Initialize(parameters);
            }

            public implicit_point(Vector3D _p, double[] parameters, int _boxindex)
            {
                this.p = _p;
                this.boxindex = _boxindex;
                Initialize(parameters);
            }
        }

        /// <summary>
        /// Recursive false position between two points of opposite sign. An endpoint already within
        /// precision is taken as the vertex. Otherwise vmid = v1 - d1*(v1 - v0)/(d1 - d0); for v0 =
        /// 0 with d = -1 and v1 = 1 with d = 3, that gives 1 - 3/4 = 0.25.
        /// </summary>
        private implicit_point findroot(implicit_point v0, implicit_point v1)
        {
            implicit_point c;
            if (Math.Abs(v0.d) < this.precision)
            {
                c = new implicit_point(v0.p,parameters,vert_array.Count);
                this.vert_array.Add(c.p);
                return c;
            }
            else if (Math.Abs(v1.d) < this.precision)
            {
                c = new implicit_point(v1.p, parameters, vert_array.Count);
                this.vert_array.Add(c.p);
                return c;
            }
            else
            {
                Vector3D vmid = v1.p - v1.d * (v1.p - v0.p) / (v1.d - v0.d);
                c = new implicit_point(vmid,parameters);
                // r_iteration is a field rather than a local, so it is reset here for the next
                // edge once a point is accepted.
                if (Math.Abs(c.d) < this.precision || r_iteration > this.maximum_iteration)
                {
                    r_iteration = 0;
                    c.boxindex = this.vert_array.Count;
                    this.vert_array.Add(c.p);
                    return c;
                }
                else
                {
                    r_iteration++;
                    // The half whose ends still differ in sign is kept: c pairs with v1 if their
                    // product is negative, otherwise with v0.
                    if (v1.d * c.d < 0.0)
                        return findroot(c, v1);
                    else
                        return findroot(v0, c);
                }
            }
        }

        int r_iteration = 0;
        int p_iteration = 0;
        /// <summary>
        /// Moves p along its unit gradient toward the zero set, against the gradient when d &gt; 0
        /// and along it otherwise, first by step.
        /// </summary>
        private implicit_point project_s(double step,implicit_point p)
        {            
            double d0 = p.d;
            Vector3D v = p.n.Normalized();
            implicit_point pt = (d0 > 0) ? new implicit_point(p.p - v * step,parameters) : new implicit_point(p.p + v * step,parameters);

            double d = pt.d;
            // Later moves use a secant-style step |step| * d / |d - d0| from the last two f
            // values. The loop stops at tolerance, at the iteration cap, or when the step becomes
            // zero.
            while (Math.Abs(d) > this.precision && p_iteration < maximum_iteration && step != 0.0)
            {
                step = Math.Abs(step) * (d / Math.Abs(d - d0));
                pt = new implicit_point(pt.p - step * v, parameters);
                d0 = d;
                d = pt.d;
                p_iteration++;
            }
            // p_iteration is a field, so it is reset to give the next projection the full budget.
            p_iteration = 0;

            // The final point is recorded as a vertex even if the loop ended on the cap.
            pt.boxindex = this.vert_array.Count;
            this.vert_array.Add(pt.p);
            return pt;
        }

        /// <summary>
        /// Crossing point on edge v0-v1, looked up by v1's grid index so an edge shared by several
        /// tetrahedra yields one vertex. A new result is stored on both endpoints so it is found
        /// from either direction.
        /// </summary>
        private implicit_point intersect(implicit_point v0, implicit_point v1)
        {
            int i = v0.indexholder.FindIndex(f=>f==v1.boxindex);
            implicit_point p;
            if (i == -1)
            {
                if (this.rfm == 1)
                {
                    // t = d0/(d0 - d1) is the linear zero of f along the edge. For d0 = -1 and d1
                    // = 3, t = 0.25. simplex always pairs a negative d with a non-negative one, so
                    // the divisor is never zero.
                    double t = v0.d / (v0.d - v1.d);
                    Vector3D p1 = (1.0 - t) * v0.p + t * v1.p;
                    implicit_point p2 = new implicit_point(p1,parameters);

                    // The projection starts from the linear estimate with half the edge length as
                    // its first step.
                    p = project_s((v0.p - v1.p).Length() / 2.0, p2);
                }
                else
                {
                    p = findroot(v0, v1);
                }                
                v0.indexholder.Add(v1.boxindex);
                v0.pointholder.Add(p);

                v1.indexholder.Add(v0.boxindex);
                v1.pointholder.Add(p);

                return p;
            }
            else
            {
                return v0.pointholder[i];
            }            
        }

        /// <summary>
        /// Splits a triangle edge for tri_adapt. If the edge is flat (ed), the straight midpoint
        /// becomes a vertex unchanged; otherwise it is projected onto the surface with half the
        /// edge length as the first step.
        /// </summary>
        private implicit_point midpoint(bool ed,implicit_point v0, implicit_point v1)
        {
            int i = v0.indexholder.FindIndex(item => item == v1.boxindex);
            if (i == -1)
            {
                Vector3D mid = (v0.p + v1.p) / 2.0;
                implicit_point mid_p = new implicit_point(mid,parameters);

                if (ed)
                {
                    mid_p.boxindex = vert_array.Count;
                    vert_array.Add(mid_p.p);
                    return mid_p;
                }
                else
                {
                    return project_s(((v0.p - v1.p) / 2.0).Length(), mid_p);
                }
            }
            else
            {
                return v0.pointholder[i];
            }                
        }

        private bool edge_code(implicit_point v0, implicit_point v1)
        {
            // The absolute value makes opposite normals count as aligned. With a 30 degree angle
            // (threshold 0.866), normals 20 degrees apart (cosine 0.94) make the edge flat.
            return Math.Abs(v0.n.Normalized().Dot(v1.n.Normalized())) > this.adaptive_threshhold;            
        }

        /// <summary>
        /// Emits the triangle when all three edges are flat or the depth limit is passed. Otherwise
        /// it inserts edge midpoints and recurses into the four smaller triangles.
        /// </summary>
        private void tri_adapt(implicit_point v0, implicit_point v1, implicit_point v2)
        {
            bool ed=this.edge_code(v0, v1);
            bool ed2 = this.edge_code(v1, v2);
            bool ed3 = this.edge_code(v2, v0);

            int depth = adaptive_subdivides;
            if (ed && ed2 && ed3	    || 			// don't allow triangle subdivision
						adaptive_subdivides > this.maximum_subdivision)
            {
                // Indices are shifted by one to make them 1-based.
                face_array.Add(new Vector3D(v0.boxindex + 1, v1.boxindex + 1, v2.boxindex + 1));
            }
            else
            {
                // Each level splits the triangle into four. depth is put back before each
                // sibling, so every child starts at the same level rather than the level its
                // previous sibling reached.
                adaptive_subdivides++;
                depth = adaptive_subdivides;

                implicit_point mid0 = this.midpoint(ed, v0, v1);
                implicit_point mid1 = this.midpoint(ed2, v1, v2);
                implicit_point mid2 = this.midpoint(ed3, v2, v0);

                this.tri_adapt(v0, mid0, mid2);
                adaptive_subdivides = depth;
                this.tri_adapt(v1, mid1, mid0);
                adaptive_subdivides = depth;
                this.tri_adapt(v2, mid2, mid1);
                adaptive_subdivides = depth;
                this.tri_adapt(mid0, mid1, mid2);
            }
        }
        /// <summary>
        /// v0 is the one corner on its side of the surface, so exactly its three edges cross it and
        /// give one triangle.
        /// </summary>
        private void tri(implicit_point v0, implicit_point v1, implicit_point v2, implicit_point v3)
        {
            implicit_point v01 = this.intersect(v0, v1);
            implicit_point v02 = this.intersect(v0, v2);
            implicit_point v03 = this.intersect(v0, v3);
            if (this.adaptive_subdivision)
            {
                // Depth starts at 1 for each top-level triangle, because adaptive_subdivides is a
                // field left at whatever the previous recursion reached.
                adaptive_subdivides = 1;
                this.tri_adapt(v01, v02, v03);
            }
            else
            {
                face_array.Add(new Vector3D(v01.boxindex + 1, v02.boxindex + 1, v03.boxindex + 1));
            }            
        }
        /// <summary>
        /// v0 and v1 lie on one side and v2 and v3 on the other, so four edges cross. The quad is
        /// cut into two triangles along the v02 to v13 diagonal.
        /// </summary>
        private void quad(implicit_point v0, implicit_point v1, implicit_point v2, implicit_point v3)
        {
            implicit_point v02 = this.intersect(v0, v2);
            implicit_point v03 = this.intersect(v0, v3);
            implicit_point v13 = this.intersect(v1, v3);
            implicit_point v12 = this.intersect(v1, v2);
            if (this.adaptive_subdivision)
            {
                adaptive_subdivides = 1;
                this.tri_adapt(v02, v03, v13);
                // Reset so the second triangle gets the same depth budget as the first.
                adaptive_subdivides = 1;
                this.tri_adapt(v02, v13, v12);
            }
            else
            {

                face_array.Add(new Vector3D(v02.boxindex + 1, v03.boxindex + 1, v13.boxindex + 1));
                face_array.Add(new Vector3D(v02.boxindex + 1, v13.boxindex + 1, v12.boxindex + 1));
            }            
        }
        /// <summary>
        /// Sorts the 16 sign patterns, with d &lt; 0 on one side and d &gt;= 0 on the other. Equal
        /// signs at all four corners give nothing. A single odd corner goes first into tri, and a
        /// two-two split goes to quad with each pair kept together.
        /// </summary>
        private void simplex(implicit_point v0, implicit_point v1, implicit_point v2, implicit_point v3)
        {
            if (v0.d < 0)
            {
                if (v1.d < 0)
                {
                    if (v2.d < 0)
                    {
                        if (v3.d < 0)
                        { }
                        else
                            this.tri(v3, v0, v2, v1);
                    }
                    else
                    {
                        if (v3.d < 0)
                        {
                            this.tri(v2, v1, v3, v0);
                        }
                        else
                        {
                            this.quad(v2, v3, v0, v1);
                        }
                    }
                }
                else
                {
                    if (v2.d < 0)
                    {
                        if (v3.d < 0)
                        {
                            this.tri(v1, v3, v2, v0);
                        }
                        else
                        {
                            this.quad(v1, v3, v2, v0);
                        }
                    }
                    else
                    {
                        if (v3.d < 0)
                        {
                            this.quad(v1, v2, v0, v3);
                        }
                        else
                        {
                            this.tri(v0, v3, v2, v1);
                        }
                    }
                }
            }
            else
            {
                if (v1.d < 0)
                {
                    if (v2.d < 0)
                    {
                        if (v3.d < 0)
                        {
                            this.tri(v0, v1, v2, v3);
                        }
                        else
                        {
                            this.quad(v0, v3, v1, v2);
                        }
                    }
                    else
                    {
                        if (v3.d < 0)
                        {
                            this.quad(v0, v2, v3, v1);
                        }
                        else
                        {
                            this.tri(v1, v3, v0, v2);
                        }
                    }
                }
                else
                {
                    if (v2.d < 0)
                    {
                        if (v3.d < 0)
                        {
                            this.quad(v0, v1, v2, v3);
                        }
                        else
                        {
                            this.tri(v2, v3, v1, v0);
                        }
                    }
                    else
                    {
                        if (v3.d < 0)
                        {
                            this.tri(v3, v0, v1, v2);
                        }
                        else
                        {
                        }
                    }
                }
            }
        }
        public void Run()
        {
            // When no formula has compiled yet, as on a new instance before Formula is set, this
            // instance's formula (the default unless assigned) is compiled here.
            if (xyz == null) this.Formula = this.formula;
            // All output and node lists are rebuilt on every call, so vertex indices restart at 0.
            this.vert_array = new List<Vector3D>();
            this.face_array = new List<Vector3D>();
            boxNodes = new List<implicit_point>();
            partitionNodes = new List<implicit_point>();
            
            boxIndex = -1;
            // Inclusive bounds visit inc+1 nodes per axis, for example 6*6*6 = 216 nodes with inc
            // 5.
            for (int x = 0; x <= inc.x; x++)
            {
                
                for (int y = 0; y <= inc.y; y++)
                {
                    for (int z = 0; z <= inc.z; z++)
                    {
                        boxIndex++;
                        Vector3D pos = new Vector3D(x, y, z);
                        // Per axis, node = min + index*(max - min)/inc; with min -2, max 2 and inc
                        // 5, index 1 gives -1.2.
                        Vector3D node = min + pos*(max - min) / inc;
                        implicit_point boxNode = new implicit_point(node, parameters, boxIndex);
                        boxNodes.Add(boxNode);
                        // A cell is handled once, when its highest corner is reached, because all
                        // seven other corners already exist in boxNodes by then.
                        if (x > 0 && y > 0 && z > 0)
                        {
                            // Offsets of 1, inc.z+1 and (inc.y+1)(inc.z+1) step back in z, y and
                            // x. With inc 5, node (1,1,1) is j = 43, so J = 42, K = 37, KJ = 36, I
                            // = 7, IJ = 6, IJK = 1 and IJKj = 0, the node at (0,0,0).
                            int j = boxIndex;
                            int J = j - 1;
                            int K = j - (int)inc.z - 1;
                            int KJ = K - 1;
                            int I = j - ((int)inc.y + 1) * ((int)inc.z + 1);
                            int IJ = I - 1;
                            int IJK = I - (int)inc.z - 1;
                            int IJKj = IJK - 1;

                            // absOfSum equals sumOfAbs only when all eight corner values share a
                            // sign (or are zero), so a cell is split into tetrahedra only when f
                            // changes sign somewhere across it.
                            double absOfSum = Math.Abs(boxNodes[IJKj].d + boxNodes[IJK].d + boxNodes[IJ].d + boxNodes[I].d + boxNodes[KJ].d + boxNodes[K].d + boxNodes[J].d + boxNodes[j].d);
                            double sumOfAbs = Math.Abs(boxNodes[IJKj].d) + Math.Abs(boxNodes[IJK].d) + Math.Abs(boxNodes[IJ].d) + Math.Abs(boxNodes[I].d) + Math.Abs(boxNodes[KJ].d) + Math.Abs(boxNodes[K].d) + Math.Abs(boxNodes[J].d) + Math.Abs(boxNodes[j].d);
                            if (absOfSum != sumOfAbs)
                            {
                                this.partitionNodes.Add(boxNode);                                
                                // The cell is covered by six tetrahedra built from its eight
                                // corners, and each goes through simplex.
                                this.simplex(boxNodes[IJKj], boxNodes[IJ], boxNodes[KJ], boxNodes[IJK]);
                                this.simplex(boxNodes[IJK],boxNodes[K],boxNodes[IJ],boxNodes[KJ]);
                                this.simplex(boxNodes[KJ],boxNodes[K],boxNodes[IJ],boxNodes[J]);
                                this.simplex(boxNodes[IJK],boxNodes[K], boxNodes[I], boxNodes[IJ]);
                                this.simplex(boxNodes[IJ], boxNodes[I], boxNodes[J], boxNodes[K]);
                                this.simplex(boxNodes[I], boxNodes[K], boxNodes[j], boxNodes[J]);
                            }
                        }
                    }
                }
            }
            
        }


        /// <summary>
        /// Static and typed dynamic, so all instances share one compiled formula and each call is
        /// bound at run time; it stays null until a formula compiles without errors.
        /// </summary>
        static dynamic xyz = null;

    }
}
