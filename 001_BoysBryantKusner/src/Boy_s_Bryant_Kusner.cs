/*
 * Maps scalar inputs U and V to a 3D point. It builds a complex w with modulus exp(tan(πU)) and
 * angle πV, takes real parts of rational expressions in w², w³ and their inverses, shifts Z by AA,
 * then divides the point by its squared length. U and V are read on every output call, while AA is
 * cached in Update.
 */
using System;
using ValrilixCSharp;
using ValrilixMath;
namespace Boy_s_Bryant_Kusner
{
    public class Boy_s_Bryant_Kusner : ValrilixCSharp.Controller
    {
        Input U, V, AA;
        double aa;
        Complex One_C, I_C;
        protected override void ManageInputs( )
        {
            U = AddInput( "U", ValriLixTypes.Scalar, UpdateMethod.Always );
            V = AddInput( "V", ValriLixTypes.Scalar, UpdateMethod.Always );
            AA = AddInput( "AA", ValriLixTypes.Scalar, UpdateMethod.ByController );
        }
        protected override void ManageOutputs( )
        {
            AddOutput( ValriLixTypes.Vector );
        }
        public override void Update( )
        {
            aa = AA.GetValueAsDouble( );
        }
        public override Vector3D VectorOutput( )
        {
            double x = Math.PI * U.GetValueAsDouble( );
            double y = Math.PI * V.GetValueAsDouble( );
            // U = 0 gives t = e⁰ = 1, putting w on the unit circle.
            double t = Math.Exp( Math.Tan( x ) );
            Complex w = new Complex( t * Math.Cos( y ), t * Math.Sin( y ) );
            Complex wsqr = w * w;
            Complex wcub = w * wsqr;
            Complex inv_wsqr = One_C / wsqr;
            Complex inv_wcub = One_C / wcub;
            Complex S1 = wsqr + inv_wsqr;
            Complex S2 = wsqr - inv_wsqr;
            Complex S3 = wcub + inv_wcub;
            Complex S4 = wcub - inv_wcub;
            // C0 scales X, Y and Z alike.
            Complex C0 = One_C / ( S4 + Math.Sqrt( 5.0 ) );
            Complex structX_C = S2 * I_C * C0;
            Complex structY_C = C0 * S1;
            Complex structZ_C = S3 * I_C * ( 2.0 / 3.0 );
            structZ_C = C0 * structZ_C;
            double structX = structX_C.re;
            double structY = structY_C.re;
            double structZ = structZ_C.re + aa;
            // Dividing by the squared length inverts the point through the unit sphere, so (2,0,0)
            // becomes (0.5,0,0); the floor keeps an origin point from dividing by zero.
            double k = Math.Max( 0.00001, ( structX * structX ) + ( structY * structY ) + ( structZ * structZ ) );
            k = 1.0 / k;
            structX = k * structX;
            structY = k * structY;
            structZ = k * structZ;
            return new Vector3D( structX, structY, structZ );
        }
        public Boy_s_Bryant_Kusner( )
        {
            One_C = Complex.ONE_C;
            I_C = Complex.I_C;
        }
    }
}
