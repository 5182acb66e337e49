using ValrilixCSharp;
using ValrilixMath;

namespace Enneper_Cartesian
{
    public class Enneper_Cartesian : Controller
  {
    /// <summary>
    /// U and V are read on each output request, while AA, BB and CC are read only in Update and
    /// cached below.
    /// </summary>
    Input U, V, aa, bb, cc;
    double AA, BB, CC, u, v;
    /// <summary>
    /// Returns a + z*w, and nesting calls evaluates a polynomial in W1 by Horner's scheme.
    /// </summary>
    private static Complex AplusZW(double a, Complex z, Complex w)
    {
      Complex A = new Complex(a, 0.0);
      return A + (z * w);
    }

    protected override void ManageInputs()
    {
      U = AddInput("U", ValriLixTypes.Scalar, UpdateMethod.Always);
      V = AddInput("V", ValriLixTypes.Scalar, UpdateMethod.Always);
      aa = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
      bb = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
      cc = AddInput("CC", ValriLixTypes.Scalar, UpdateMethod.ByController);
    }
    protected override void ManageOutputs()
    {
      AddOutput(ValriLixTypes.Vector);
    }
    
    /// <summary>
    /// VectorOutput uses the coefficients cached here, so it sees new values only after Update
    /// runs.
    /// </summary>
    public override void Update()
    {
      AA = aa.GetValueAsDouble();
      BB = bb.GetValueAsDouble();
      CC = cc.GetValueAsDouble();
    }

    public override Vector3D VectorOutput()
    {
      u = U.GetValueAsDouble();
      v = V.GetValueAsDouble();
      Complex W1 = new Complex(u,v);
      // Z2 is W1 squared, written out by parts, and Z3 is W1 cubed.
      Complex Z2 = new Complex(
        W1.re*W1.re - W1.im*W1.im,
        2.0*W1.re*W1.im);
      Complex Z3 = new Complex(W1*Z2);
      Complex ZA = new Complex(0.5*CC,0.0);
      Complex ZB = new Complex((CC*CC)/7.0,0.0);
      Complex ZR = new Complex();
      // ZR expands to AA·w² + (2BB/3)·w³ + (CC/2)·w⁴.
      ZR = Z2*(AplusZW(AA,W1,AplusZW(BB/1.5,W1,ZA)));
      Complex ZX = new Complex();
      Complex ZY = new Complex();
      ZX = W1;
      // Together, these two lines give ZY = (AA²/3)w³ + (AA·BB/2)w⁴ + ((BB²+2AA·CC)/5)w⁵ +
      // (BB·CC/3)w⁶ + (CC²/7)w⁷.
      ZY = AplusZW((BB*BB + 2.0*AA*CC)/5.0,W1,AplusZW((BB*CC)/3.0,W1,ZB));
      ZY = Z3*(AplusZW((AA*AA)/3.0,W1,AplusZW((AA*BB)/2.0,W1,ZY)));
      // For example, AA=1, BB=CC=0 and u=1, v=0 give ZY=1/3 and ZR=1, so the point is (−2/3, 0,
      // 1).
      double px = ZY.re - ZX.re;
      double py = -ZY.im - ZX.im;
      double pz = ZR.re;
      return new Vector3D(px,py,pz);
    }
  }
}
