namespace ValrilixCSharp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValrilixMath;

    /// <summary>
    /// Abstract base for user controllers. The constructor calls ManageInputs and ManageOutputs, so
    /// a subclass's overrides run before its own constructor body and field initializers in the
    /// subclass body.
    /// </summary>
    public abstract class Controller
    {
        #region Members
        public List<Input> Inputs;
        public List<int> Outputs;
        /// <summary>
        /// Starts empty rather than null so the Length check in the ErrorLog setter and the appends
        /// in AddInput never see null.
        /// </summary>
        private string _errorLog = "";
        public bool NeedsUpdate = false;

        /// <summary>
        /// Setting a non-empty value raises AfterError with the whole log, not just the newest
        /// line. Setting null throws on the Length check.
        /// </summary>
        public string ErrorLog
        {
            set
            {
                _errorLog = value;
                // An empty assignment clears the log without raising an event.
                if(_errorLog.Length>0)
                {
                    OnError(new MessageArgs(value));
                }
            }
            get
            {
                return _errorLog;    
            }
        }

        private int _outputType = 0;
        public int OutputType
        {
            set 
            { 
                _outputType=value;                
            }
            get
            {
                return _outputType;
            }
        }
        #endregion

        #region Events
        //error during calualtion of function
        public delegate void Message(object sender, EventArgs e);
        /// <summary>
        /// Static, so one handler receives errors and prompts from every controller instance. The
        /// sender argument tells them apart.
        /// </summary>
        public static event Message AfterError;
        public static event Message AfterPrompt;
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Inputs and Outputs must exist before the Manage calls, because AddInput and AddOutput
        /// read and append to them.
        /// </summary>
        public Controller()
        {
            Inputs = new List<Input>();
            Outputs = new List<int>();
            ManageInputs();
            ManageOutputs();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// The null check skips raising when no handler is attached.
        /// </summary>
        protected virtual void OnError(EventArgs e)
        {
            if (AfterError != null)
                AfterError(this, e);
        }

        protected virtual void OnPrompt(EventArgs e)
        {
            if (AfterPrompt != null)
                AfterPrompt(this, e);
        }

        /// <summary>
        /// This is an abstract method that is meant to be called in the
        /// constructor of the controller object.  It is within this method
        /// that you will register inputs to the nodal system.  Typical code 
        /// might look something like:
        /// 
        /// protected override void ManageInputs()
        /// {
        ///     // Scalar input
        ///     AddInput("a", ValriLixTypes.Scalar, UpdateMethod.Always, 0.0);
        ///     
        ///     // Scalar input that can be set via script trigger
        ///     AddInput("b", ValriLixTypes.Scalar, UpdateMethod.ByController, 0.0);
        ///     
        ///     // Vector3D input
        ///     AddInput("center", ValriLixTypes.Vector, UpdateMethod.Always, new Vector3D(0.0, 0.0, 0.0));
        ///     
        ///     // Matrix input
        ///     AddInput("mat_1", ValriLixTypes.Matrix, UpdateMethod.Always, new TransformMatrix());
        ///     
        ///     // Boolean input
        ///     AddInput("switch", ValriLixTypes.Boolean, UpdateMethod.Always, false);
        /// }
        /// 
        /// NOTE:  Inputs can be added by other means, by calling the AddInput function
        ///        directly, but all inputs must be added at this point as the inputs
        ///        are not dynamic and cannot be changed at a later time.
        ///        
        /// </summary>
        protected abstract void ManageInputs();

        /// <summary>
        /// This is an abstract method that is meant to be called in the
        /// constructor of the controller object.  It is within this method
        /// that you will register the output node type with the nodal
        /// system.  Examples include:
        /// 
        /// protected override void ManageOutputs()
        /// {
        ///     // register scalar output with the nodal system
        ///     AddOutput(ValriLixTypes.Scalar);
        ///     
        ///     // register Vector3D output with the nodal system
        ///     AddOutput(ValriLixTypes.Vector);
        ///     
        ///     // register TransformMatrix output with the nodal system
        ///     AddOutput(ValriLixTypes.Matrix);
        ///     
        ///     // register Boolean output with the nodal system
        ///     AddOutput(ValriLixTypes.Boolean);
        /// }
        /// 
        /// NOTE:  Outputs can be added by other means, by calling the AddOutput
        ///        function, but all outputs must be added at this time as the
        ///        the array of outputs is not dynamic and cannot be added to
        ///        at a later time.
        ///        
        ///        It is possible that the controller simply sets an input trigger
        ///        and has no output.  In such case there's no need to add any output.
        /// </summary>
        protected abstract void ManageOutputs();

        /// <summary>
        /// This is an abstract method that is meant to be called by the main environment
        /// upon each update of the values of the inputs to this controller.  Use this
        /// method exactly as you would use the Update method on a per frame basis within
        /// Unity3d.  
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// This method should return the scalar output of the controller based upon it's
        /// calculations within the Update() method.  If your controller doesn't output a
        /// scalar value acting as a node, there's no need to do anything here, otherwise
        /// if you do return a scalar from Update(), this is where you'll send of the output.
        /// 
        /// public override double ScalarOutput()
        /// {
        ///     return _myInternalScalarValue;
        /// }
        /// </summary>
        public virtual double ScalarOutput()
        {
            return 0.0;
        }

        /// <summary>
        /// This method should return the vector output of the controller based upon it's
        /// calculations within the Update() method.  If your controller doesn't output a
        /// Vector3D value acting as a node, there's no need to do anything here, otherwise
        /// if you do return a Vector3D from Update(), this is where you'll send of the output.
        /// 
        /// public override Vector3D VectorOutput()
        /// {
        ///     return myInternalVector;
        /// }
        /// </summary>
        public virtual Vector3D VectorOutput()
        {
            return new Vector3D();
        }

        /// <summary>
        /// This method returns an object of Input, which can be manipulated in the constructor of the
        /// derived controller.
        /// </summary>
        public Input AddInput(string name, ValriLixTypes typ, UpdateMethod updateMethod, object defaultValue)
        {
            Input input;
            // A null name throws here rather than being logged. Each rejection below returns null,
            // so callers must check the result.
            if(name.Length == 0)
            {
                ErrorLog = ErrorLog + "Invalid input name. Please verify assembly code\n";
                return null;
            }
            else if (name.IndexOf(" ") >= 0)
            {
                ErrorLog = ErrorLog + "Invalid input name. Input name should not contain blank space\n";
                return null;
            }
            else if(Inputs.Find((item)=>item.Name==name)!=null)
            {
                ErrorLog=ErrorLog+"An input with the same name exist, Please rename the input "+name+" and try again.\n";
                return null;
            }
            else
            {
                // Any single ByController input marks the whole controller as needing updates.
                // Later inputs never clear the flag.
                if (updateMethod == UpdateMethod.ByController)
                    this.NeedsUpdate = true;

                input = new Input(name, (int)typ, defaultValue, updateMethod);
                Inputs.Add(input);
                return input;
            }            
        }

        /// <summary>
        /// With a null default, Input falls back to the per-type value, for example 0.0 for Scalar.
        /// </summary>
        public Input AddInput(string name, ValriLixTypes typ, UpdateMethod updateMethod)
        {
            return AddInput(name,typ,updateMethod,null);
        }
        /// <summary>
        /// This method adds an output to the node in the Nodal system
        /// </summary>
        /// <param name="typ">only specific code type, there should be a controller output for each object type. Output types are:\n
        /// ValriLixTypes.Scalar\n
        /// ValriLixTypes.Vector\n
        /// ValriLixTypes.Matrix\n
        /// ValriLixTypes.Boolean
        /// </param>
        public void AddOutput( ValriLixTypes typ)
        {
            // Each output type may be registered once. A repeat is logged as an error and not
            // added, so Outputs holds distinct type codes.
            if (Outputs.FindIndex((item) => item == (int)typ) > -1)
            {
                ErrorLog = ErrorLog + typ.ToString() + " output type has been already defined \n";
            }
            else
                Outputs.Add((int)typ);
        }
        #endregion
        #region Public methods

        /// <summary>
        /// This method is used to set the value of a scalar controller input.
        /// </summary>
        /// <param name="index">Index for the input to set.  This should be
        /// the same index that's used for the input when calling AddInput.</param>
        /// <param name="s">The scalar value of the input</param>
        public void SetInput(int index, double s)
        {
            // An out-of-range index is silently ignored. The index is the position in Inputs,
            // counting only successful AddInput calls.
            if (index >= 0 && index < Inputs.Count)
                Inputs[index].Val = s;
        }

        /// <summary>
        /// This stores a Vector3D whatever the input's Typ is. A later GetValueAsDouble on a Scalar
        /// input would then fail its cast.
        /// </summary>
        public void SetInput(int index, double x, double y, double z)
        {
            if (index >= 0 && index < Inputs.Count)
                Inputs[index].Val = new Vector3D(x, y, z);
        }

        /// <summary>
        /// Raises AfterPrompt with the message. Unlike ErrorLog, it keeps no record.
        /// </summary>
        public void Prompt(string message)
        {
            OnPrompt(new MessageArgs(message));
        }
        #endregion

    }
}
