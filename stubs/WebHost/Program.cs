// Stand-in for the maker's web runtime, which creates the page controllers per request and
// calls them with the request's JSON arguments. Not the platform's own code.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Script.Serialization;
using VALRELIO.Auth.Action;
using VALRELIO.Auth.Serialization;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.WebHost
{
    /// <summary>
    /// Reads requests one a line, from the file named on the command line or standard input:
    /// "Class.Method [JSON array of arguments]". Class is an action class of src/ (a new instance
    /// each request), a service interface or a service name (through ServiceFactory). Each result
    /// is written as JSON (a script as its text), an exception as its type and message. Lines
    /// starting with # are comments.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try
                {
                    Console.WriteLine(Run(line));
                }
                catch (Exception e)
                {
                    while (e is TargetInvocationException || e is TypeInitializationException) e = e.InnerException;
                    Console.WriteLine("! {0}: {1}", e.GetType().FullName, e.Message);
                }
            }
        }

        static string Run(string line)
        {
            int space = line.IndexOf(' ');
            string call = space < 0 ? line : line.Substring(0, space);
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            object[] raw = space < 0 ? new object[0] : serializer.Deserialize<object[]>(line.Substring(space + 1));
            int dot = call.LastIndexOf('.');
            string name = call.Substring(0, dot), method = call.Substring(dot + 1);

            Type type = typeof(ActionBase).Assembly.GetTypes().Concat(typeof(ServiceFactory).Assembly.GetTypes())
                .FirstOrDefault(t => t.IsPublic && (t.FullName == name || t.Name == name));
            object target;
            MethodInfo[] methods;
            if (type != null && type.IsInterface)
            {
                target = typeof(ServiceFactory).GetMethods().First(m => m.IsGenericMethod).MakeGenericMethod(type).Invoke(null, null);
                methods = type.GetInterfaces().Concat(new[] { type }).SelectMany(i => i.GetMethods()).ToArray();
            }
            else
            {
                target = type != null ? Activator.CreateInstance(type) : ServiceFactory.GetService(name);
                if (target == null) throw new ArgumentException("No action or service " + name);
                methods = target.GetType().GetMethods();
            }

            Exception failure = new MissingMethodException(name, method);
            foreach (MethodInfo m in methods.Where(m => m.Name == method && m.GetParameters().Length == raw.Length))
            {
                object[] values;
                try
                {
                    values = m.GetParameters().Select((p, i) => serializer.ConvertToType(raw[i], p.ParameterType)).ToArray();
                }
                catch (Exception e)
                {
                    failure = e;
                    continue;
                }
                object result = m.Invoke(target, values);
                if (result is StringBuilder) return result.ToString();
                var convertible = result as IJavaScriptConvertAble;
                if (convertible != null && convertible.GetJavaScriptConverter() != null)
                {
                    serializer.RegisterConverters(convertible.GetJavaScriptConverter());
                }
                return serializer.Serialize(result);
            }
            throw failure;
        }
    }
}
