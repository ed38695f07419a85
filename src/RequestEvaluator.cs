/*
 * Evaluates a C# expression against a Request by wrapping it in a generated Evaluator class. That
 * class is compiled into an in-memory library with the CodeDOM C# compiler, then loaded, and its
 * Evaluate method is invoked through reflection. Each call compiles a fresh assembly.
 */
using System;

using System.Text;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

using Dalnelio.WebFillerLite.Contract;

using System.Diagnostics;
using System.Reflection;
using Dalnelio.OnlineServices.Utilities;

namespace Dalnelio.WebFillerLite.Logic
{
    public class RequestEvaluator
    {

        /// <summary>
        /// The expression must refer to the request by the parameter name request. For example,
        /// "request.Amount &gt; 0" becomes "return request.Amount &gt; 0;" inside Evaluate(Request
        /// request).
        /// </summary>
        public static object Evaluate(Request request, String expression)
        {

            CSharpCodeProvider codeProvider = new CSharpCodeProvider();
            // This compiler will generate code at run time
            ICodeCompiler compiler = codeProvider.CreateCompiler();

            // Set references and compiler parameters
            CompilerParameters parms = new CompilerParameters();
            parms.ReferencedAssemblies.Add("System.dll");
            // Referencing the assembly that holds Request lets the generated code compile against
            // that type; System.dll is the only other reference added.
            parms.ReferencedAssemblies.Add(typeof(Request).Assembly.Location);
            parms.CompilerOptions = "/t:library";
            parms.GenerateInMemory = true;

            // We only support one line for property evaluation, build up the code
            StringBuilder fullProgram = new StringBuilder("");
            fullProgram.AppendLine("using System;");
            fullProgram.AppendLine("using Dalnelio.WebFillerLite.Contract;");
            fullProgram.AppendLine("namespace Dalnelio.WebFillerLite.Logic {");
            fullProgram.AppendLine("public class Evaluator {");
            fullProgram.AppendLine("public object Evaluate(Request request) {");
            // The return keyword and the trailing semicolon are added only when missing, so "x"
            // and "return x;" produce the same statement.
            if (!expression.StartsWith("return"))
            {
                fullProgram.Append("return ");
            }
            fullProgram.Append(expression);
            if (!expression.EndsWith(";"))
            {
                fullProgram.Append(";");
            }
            fullProgram.AppendLine("}");
            fullProgram.AppendLine("}");
            fullProgram.AppendLine("}");
            Trace.WriteLine(fullProgram.ToString(), TraceCategories.Trace);

            // Compile it and check for errors
            CompilerResults results = compiler.CompileAssemblyFromSource(parms, fullProgram.ToString());
            codeProvider.Dispose();

            // Report compilation error and return error
            if (results.Errors.Count > 0)
            {
                // Any entry in Errors makes the method return null after tracing the first
                // message, and GetPropertyValue then turns that null into an empty string.
                Trace.WriteLine("Compilation error: " + results.Errors[0].ErrorText, TraceCategories.Error);
                return null;
            }

            // Get a pointer to the assembly
            Assembly assembly = results.CompiledAssembly;
            // This name must match the namespace and class written into the generated source
            // above.
            Object scriptObject = assembly.CreateInstance("Dalnelio.WebFillerLite.Logic.Evaluator");
            Type scriptClass = scriptObject.GetType();
            MethodInfo methodInfo = scriptClass.GetMethod("Evaluate");
            return methodInfo.Invoke(scriptObject, new object[] { request });
        }
    }
}
