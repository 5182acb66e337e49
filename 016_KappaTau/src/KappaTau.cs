/*
 * Traces a space curve from user-supplied curvature and torsion by integrating the Frenet–Serret
 * equations, and outputs the point at parameter T. Update reads the scalar inputs, compiles the
 * Kappa and Tau texts into three-argument delegates, allocates the work arrays and scratch
 * vectors, and marks the sample table stale. The first output request after that builds a table of
 * frames at tr+1 evenly spaced parameters with frenetODEstep4 and centres their points on their
 * mean. Each output then starts from the nearest table frame and integrates the short remaining
 * stretch to T. Update must run before any output, because the stepper uses the vectors it
 * allocates.
 */
using System;
using System.Linq;
using ValrilixCSharp;
using ValrilixMath;

namespace KappaTau
{
	public partial class KappaTau : Controller
	{				
		public KappaTau ()
		{		
		}
			
		/// <summary>
		/// Start point, position and tangent, normal and binormal frame. The ODE step methods
		/// overwrite P, T, N and B, and createFrenetArray replaces startPoint with the centre of
		/// the samples.
		/// </summary>
		Vector3D startPoint = new Vector3D(0,0,0);
		Vector3D P = new Vector3D(0,0,-1);
		Vector3D T = new Vector3D(1,0,0);
		Vector3D N = new Vector3D(0,1,0);
		Vector3D B = new Vector3D(0,0,1);
				
		Input tResolution;
		Input Kappa;
		Input Tau;
		Input tMin;
		Input tMax;
		Input tParam;

		Input aa;
		Input bb;
		Input cc;
		Input dd;
		
		double a,b,c,d;
		double tmin, tmax;
		int tr;
		
		System.Reflection.MethodInfo kappa_def, tau_def; 

		/// <summary>
		/// kappa is called as kappa(a,b,t) and tau as tau(c,d,t), so AA and BB feed the curvature
		/// and CC and DD feed the torsion.
		/// </summary>
		dynamic kappa, tau;
				
		#region Add inputs
		protected override void ManageInputs()
		{
			tResolution = AddInput("Resolution", ValriLixTypes.Scalar, UpdateMethod.ByController);
			tMin = AddInput("Min", ValriLixTypes.Scalar, UpdateMethod.ByController);
			tMax = AddInput("Max", ValriLixTypes.Scalar, UpdateMethod.ByController);

			aa = AddInput("AA", ValriLixTypes.Scalar, UpdateMethod.ByController);
			bb = AddInput("BB", ValriLixTypes.Scalar, UpdateMethod.ByController);
			cc = AddInput("CC", ValriLixTypes.Scalar, UpdateMethod.ByController);
			dd = AddInput("DD", ValriLixTypes.Scalar, UpdateMethod.ByController);

			tParam = AddInput("T", ValriLixTypes.Scalar, UpdateMethod.Always);
			Kappa = AddInput("Kappa", ValriLixTypes.Text, UpdateMethod.ByController);
			Tau = AddInput("Tau", ValriLixTypes.Text, UpdateMethod.ByController);
		}

		protected override void ManageOutputs ()
		{
			AddOutput (ValriLixTypes.Vector);
		}

		public override void Update()
		{
			tr = (int)tResolution.GetValueAsDouble();
			tmin = tMin.GetValueAsDouble();
			tmax = tMax.GetValueAsDouble();
			
			a = aa.GetValueAsDouble();
			b = bb.GetValueAsDouble();
			c = cc.GetValueAsDouble();
			d = dd.GetValueAsDouble();
			
			initialFrenet = new Vector3D[] {startPoint,T,N,B};
			repere = new Vector3D[] {P,T,N,B};
			// Resolution is truncated to an int and gives tr intervals, so there are tr+1 samples,
			// each stored as four vectors (position, T, N, B) in helperFrame.
			pointSet = new Vector3D[tr+1];			
			helperFrame = new Vector3D[4*(tr+1)];
			
			string kappa_text = Kappa.GetValueAsText();
			string tau_text = Tau.GetValueAsText();
			
			FunctionCreator pf_kappa = new FunctionCreator(kappa_text);
			// If the text fails to compile, its errors are appended to ErrorLog and the delegate
			// is left as it was.
			if(pf_kappa.Errors.Count()==0){
				kappa_def = pf_kappa.definition;
				kappa = (Func<double,double,double,double>)Delegate.CreateDelegate(typeof(Func<double,double,double,double>), kappa_def);
			}
			else ErrorLog += pf_kappa.Errors;
			
			FunctionCreator pf_tau = new FunctionCreator(tau_text);
			if(pf_tau.Errors.Count()==0){
				tau_def = pf_tau.definition;
				tau = (Func<double,double,double,double>)Delegate.CreateDelegate(typeof(Func<double,double,double,double>), tau_def);
			}
			else ErrorLog += pf_tau.Errors;
			dT1 = new Vector3D(0,0,0); dN1 = new Vector3D(0,0,0); dB1 = new Vector3D(0,0,0);
			dT2 = new Vector3D(0,0,0); dN2 = new Vector3D(0,0,0); dB2 = new Vector3D(0,0,0);
			dT3 = new Vector3D(0,0,0); dN3 = new Vector3D(0,0,0); dB3 = new Vector3D(0,0,0);
			dT4 = new Vector3D(0,0,0); dN4 = new Vector3D(0,0,0); dB4 = new Vector3D(0,0,0);
			scratch = new Vector3D(0,0,0);
			
			// The inputs may have changed, so the sample table is rebuilt on the next output
			// request rather than here.
			needsNewArray = true;
		}
		#endregion
		
		#region Compute
		Vector3D[] initialFrenet;
		Vector3D[] repere;
		Vector3D[] pointSet;
		Vector3D[] helperFrame;
		Vector3D dT1,dN1,dB1,dT2,dN2,dB2,dT3,dN3,dB3,dT4,dN4,dB4,scratch;
		
		/// <summary>
		/// Second-order variant of the stepper: it predicts T, N and B half a step ahead (temp1 to
		/// temp3) and advances with those slopes, building its own delegates from kappa_def and
		/// tau_def on each call.
		/// </summary>
		protected Vector3D[] frenetODEstep2(double tInitial, double tFinal, Vector3D[] initialVal, int numSubdivision){
			P = initialVal[0]; 
			T = initialVal[1]; 
			N = initialVal[2]; 
			B = initialVal[3];
			double ti = tInitial;
			double n = (1+Math.Abs(tFinal-tInitial))*numSubdivision;
			double h = (tFinal-tInitial)/n;

			
			// Frenet-Serret formulas: http://en.wikipedia.org/wiki/Frenet%E2%80%93Serret_formulas
			Vector3D temp1 = new Vector3D(T); 
			Vector3D temp2 = new Vector3D(N);
			Vector3D temp3 = new Vector3D(B);
			
			Func<double,double,double,double> k = (Func<double,double,double,double>)Delegate.CreateDelegate(typeof(Func<double,double,double,double>), kappa_def);
			Func<double,double,double,double> t = (Func<double,double,double,double>)Delegate.CreateDelegate(typeof(Func<double,double,double,double>), tau_def);
			for(int i=0; i<n; i++){
				temp1 = T + N*(k(a,b,ti)*h/2);
				temp2 = N + T*(-k(a,b,ti)*h/2) + B*(t(c,d,ti)*h/2);
				temp3 = B + N*(-t(c,d,ti)*h/2);
								
				P += T + temp1*4*(h/6);
				ti += h/2;

				T += temp2*(k(a,b,ti)*h);
				N = N + temp1*(-k(a,b,ti)*h) + temp3*(t(c,d,ti)*h);
				B += temp2*(-t(c,d,ti)*h);	
				
				P += T*(h/6);
				ti += h/2;
			}
			return new Vector3D[]{P,T,N,B};
		}
		
		protected Vector3D[] frenetODEstep4(double tInitial, double tFinal, Vector3D[] initialVal, int numSubdivision){
			P = initialVal[0]; 
			T = initialVal[1]; 
			N = initialVal[2]; 
			B = initialVal[3];
			double ti = tInitial;
			// Example: stepping from 0.4 to 0.37 with 16 subdivisions gives n = floor(1.03*16) =
			// 16 outer steps, each covering 2h = -0.03/16, so a negative h integrates backwards.
			double n = Math.Floor((1+Math.Abs(tFinal-tInitial))*numSubdivision);
			double h = (tFinal-tInitial)/n/2;
			// n is already whole, so subtracting 1/16 leaves the count unchanged: 16 becomes
			// 15.9375 and i still runs from 0 to 15.
			n -= 1.0/16;

			// Frenet-Serret formulas: http://en.wikipedia.org/wiki/Frenet%E2%80%93Serret_formulas
			for(int i=0; i<n; i++){
				// Each outer step is two RK4 substeps of size h, and rk = 1 or 2 only selects the
				// position weight.
				for(int rk=1; rk<3; rk++){
					// dX1 and dX4 hold h/2 times the slope and dX2 and dX3 hold h times it, for T'
					// = κN, N' = −κT + τB, B' = −τN. Their sum divided by 3 is h(k1+2k2+2k3+k4)/6,
					// the classical RK4 update.
					dT1.AssignTimes(kappa(a,b,ti)*h/2,N);
					dN1.AssignLinComb(-kappa(a,b,ti)*h/2,T,tau(c,d,ti)*h/2,B);
					dB1.AssignTimes(-tau(c,d,ti)*h/2,N);
					ti += h/2;

					dT2.AssignSumTimes(N,dN1,kappa(a,b,ti)*h);
					dN2.AssignSumTimes(T,dT1,-kappa(a,b,ti)*h);
					// scratch is shared, so it must be added into dN2 before it is
					// overwritten.
					scratch.AssignSumTimes(B,dB1,tau(c,d,ti)*h);
					dN2.AssignPlus(scratch);
					dB2.AssignSumTimes(N,dN1,-tau(c,d,ti)*h);

					dT3.AssignLinComb(kappa(a,b,ti)*h,N,kappa(a,b,ti)*h/2,dN2);
					dN3.AssignLinComb(-kappa(a,b,ti)*h,T,-kappa(a,b,ti)*h/2,dT2);
					scratch.AssignLinComb(tau(c,d,ti)*h,B,tau(c,d,ti)*h/2,dB2);
					dN3.AssignPlus(scratch);
					dB3.AssignLinComb(-tau(c,d,ti)*h,N,-tau(c,d,ti)*h/2,dN2);
					ti += h/2;

					dT4.AssignSumTimes(N,dN3,kappa(a,b,ti)*h/2);
					dN4.AssignSumTimes(T,dT3,-kappa(a,b,ti)*h/2);
					scratch.AssignSumTimes(B,dB3,tau(c,d,ti)*h/2);
					dN4.AssignPlus(scratch);
					dB4.AssignSumTimes(N,dN3,-tau(c,d,ti)*h/2);

					// Position follows Simpson's rule over 2h: the start tangent gets h/3 (rk=1),
					// the midpoint tangent gets 4h/3 (rk=2), and the end tangent gets h/3 after
					// the inner loop.
					P += T*(h*rk*rk/3);
					scratch.AssignSumTimes(dT1,dT2,dT3,dT4,1.0/3);
					T += scratch;
					scratch.AssignSumTimes(dN1,dN2,dN3,dN4,1.0/3);
					N += scratch;
					scratch.AssignSumTimes(dB1,dB2,dB3,dB4,1.0/3);
					B += scratch;
				}
				P.AssignLinComb(1,h/3,T);
			}
			return new Vector3D[]{P,T,N,B};
		}
		
		/// <summary>
		/// Averages the first numPoints entries; a numPoints of zero gives NaN components.
		/// </summary>
		protected Vector3D getCenterOfPoints(Vector3D[] pointSet, int numPoints){
			double meanx = 0, meany = 0, meanz = 0;
			for(int i=0; i<numPoints; i++){
				meanx += pointSet[i].x;
				meany += pointSet[i].y;
				meanz += pointSet[i].z;
			}
			return new Vector3D(meanx/numPoints,meany/numPoints,meanz/numPoints);
		}
		
		// Samples the frame at tr+1 evenly spaced t from tmin to tmax, each integrated from the one
		// before, starting at the origin with the standard frame; the points are then centred.
		void createFrenetArray(){
			double h = (tmax-tmin)/tr, ti = tmin;
			helperFrame[0] = new Vector3D(0,0,0);
			helperFrame[1] = new Vector3D(1,0,0);
			helperFrame[2] = new Vector3D(0,1,0);
			helperFrame[3] = new Vector3D(0,0,1);
			pointSet[0] = helperFrame[0];
			// Each interval starts from the frame that ended the previous one, and with h ≥ 0 it
			// is integrated with at least 32 RK steps.
			for(int k=0; k<tr; k++){
				for(int j=0; j<4; j++)
					initialFrenet[j] = helperFrame[j + 4*k];
				repere = frenetODEstep4(ti,ti+h,initialFrenet,32);
				for(int j=0; j<4; j++)
					helperFrame[j + 4*(k+1)] = new Vector3D(repere[j]);
				pointSet[k+1] = helperFrame[4*(k+1)];
				ti += h;
			}
			// pointSet entries are the same objects as helperFrame's position slots, so
			// subtracting the mean below centres both.
			startPoint = getCenterOfPoints(pointSet, tr+1);
			for(int l=0; l<=tr; l++)
				helperFrame[4*l].AssignMinus(startPoint);
		}

		bool needsNewArray = true;
		/// <summary>
		/// Returns the whole frame {P,T,N,B} at t, building the table first if Update has marked it
		/// stale.
		/// </summary>
		public Vector3D[] makeRepereMobile(double t){
			int i = 0;
			double ti = 0;
			if(needsNewArray) {
				createFrenetArray();
				needsNewArray = false;
			}
			// Nearest table sample: tr=10, tmin=0, tmax=1 and t=0.37 give round(3.7)=4 and ti=0.4.
			// t must round to an index in 0..tr to stay inside helperFrame.
			i = (int)Math.Round(tr*(t - tmin)/(tmax-tmin));
			ti = tmin + i*(tmax - tmin)/tr;
			for(int j=0; j<4; j++) 
				initialFrenet[j] = helperFrame[j + 4*i];
			repere = frenetODEstep4(ti,t,initialFrenet, 16); 
			return repere;
		}
		
		public override Vector3D VectorOutput ()
		{
			double t = tParam.GetValueAsDouble();
			int i = 0;
			double ti = 0;
			if(needsNewArray) {
				createFrenetArray();
				needsNewArray = false;
			}
			// Same lookup as makeRepereMobile, but only the position of the frame integrated from
			// the nearest sample is returned.
			i = (int)Math.Round(tr*(t - tmin)/(tmax-tmin));
			ti = tmin + i*(tmax - tmin)/tr;
			for(int j=0; j<4; j++) 
				initialFrenet[j] = helperFrame[j + 4*i];
			return frenetODEstep4(ti,t,initialFrenet, 16)[0];		
		}
		#endregion
	}
}
