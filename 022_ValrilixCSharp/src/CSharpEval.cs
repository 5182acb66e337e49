/*
 * Compiles a caller-supplied snippet of C# into an in-memory assembly by wrapping it in a fixed
 * class, then returns that class's public method named Function through reflection. The
 * constructor first reads the argument text from the snippet's first parenthesised list and then
 * compiles. On compile errors, definition is null and Errors holds one line per reported error.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;

namespace ValrilixCSharp
{
    public class FunctionCreator
    {
        /// <summary>
        /// #code# is replaced by the caller's text, so the snippet must be member declarations that
        /// fit inside the class body, including a public method named Function.
        /// </summary>
        private static string template = @"
        using System;
        //using ValrilixMath;    
        namespace UserFunctions
        {                
            public class BinaryFunction
            {                
                #code#
            }
        }
        ";

        static string tempFolder = Path.GetTempPath();
        public static string refrencePath = "";

        public MethodInfo definition;
        public string[] arguments;
        public string Errors;
        public FunctionCreator(string code)
        {
            FindArguments(code);
            definition = CreateFunction(code, out Errors);
        }
        private void FindArguments(string code)
        {
            int openPos = code.IndexOf("(", 0);
            if (openPos <= 0)
                return;
            int closePos = code.IndexOf(")", openPos);
            if (openPos > closePos)
                return;
            // The slice keeps both parentheses, so "double Function(double a, double b)" yields
            // "(double a" and " double b)". If there is no '(' past index 0, or no ')' after it,
            // arguments stays null.
            string argsString = code.Substring(openPos, closePos - openPos + 1);
            string[] sep = new string[] { "," };
            arguments = argsString.Split(sep,StringSplitOptions.RemoveEmptyEntries);
        }
        public static MethodInfo CreateFunction(string code, out string errors)
        {
            var src = template.Replace("#code#", code);

            var codeProvider = CodeDomProvider.CreateProvider("CSharp");
            var cp = new CompilerParameters();
            cp.GenerateExecutable = false;
            cp.IncludeDebugInformation = false;
            cp.ReferencedAssemblies.Add("System.dll");
            cp.GenerateInMemory = true;
            cp.WarningLevel = 3;
            cp.TreatWarningsAsErrors = false;
            cp.CompilerOptions = "/optimize";
            cp.TempFiles = new TempFileCollection(tempFolder, false);

            CompilerResults cr = codeProvider.CompileAssemblyFromSource(cp, src);
            // Only errors stop the method here; with warning level 3 and warnings not treated as
            // errors, warnings are ignored.
            if (cr.Errors.HasErrors)
            {
                StringBuilder ret = new StringBuilder();
                foreach (CompilerError err in cr.Errors)
                {
                    ret.AppendLine(String.Format("Error ({0}): {1}", err.ErrorNumber, err.ErrorText));
                }
                errors = ret.ToString();
                return null;
            }
            else
            {
                cr = codeProvider.CompileAssemblyFromSource(new CompilerParameters(),src);
                Type binaryFunction = cr.CompiledAssembly.GetType("UserFunctions.BinaryFunction");
                errors = "";
                return binaryFunction.GetMethod("Function");
            }
        }
    }
}
