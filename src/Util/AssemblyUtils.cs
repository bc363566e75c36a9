using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Cytera.Mesa.Util
{
	/// <summary>
	/// Assembly version lookup and lenient embedded resource lookup.
	/// </summary>
	public class AssemblyUtils
	{
		/// <summary>
		/// Takes the first two dotted segments: "A.B.C" yields "A.B".
		/// </summary>
		private static readonly Regex EntryPointNamespaceRegex = new Regex(@"^(\w+\.\w+)");

		public static Version GetExecutingAssemblyVersion()
		{
			return GetAssemblyVersion(Assembly.GetExecutingAssembly());
		}

		public static Version GetAssemblyVersion(Assembly assembly)
		{
			if (assembly == null)
				return null;

			return assembly.GetName().Version;
		}

		/// <summary>
		/// Try to get the stream for loading an embedded resource.  First we try the given name.
		/// If that fails, use the namespace of the entry point as a prefix
		/// to build a fully-qualified name.  Failing that, check all embedded resources for a match.
		/// </summary>
		/// <param name="assembly">the assembly</param>
		/// <param name="resourceName">the resource name</param>
		/// <returns>the stream, or null if no resource that matches has been found</returns>
		public static Stream GetManifestResourceStream(Assembly assembly, string resourceName)
		{
			Stream s = null;
			s = assembly.GetManifestResourceStream(resourceName);
			if (s != null)
				return s;
			// Returns null for an assembly without a suitable entry point, so the name becomes
			// ".resourceName", which normally fails and moves on to the suffix scan.
			string name = GuessNamespaceRoot(assembly);
			name += ("." + resourceName);
			s = assembly.GetManifestResourceStream(name);
			if (s != null)
				return s;
			foreach (string nm in assembly.GetManifestResourceNames())
			{
				// Suffix matching is ordinal and takes the first hit in enumeration order; "x.png"
				// also matches "abox.png".
				if (nm.EndsWith(resourceName))
					return assembly.GetManifestResourceStream(nm);
			}
			return null;
		}

		/// <summary>
		/// Returns null when there is no entry point, no namespace, or fewer than two segments.
		/// </summary>
		public static string GuessNamespaceRoot(Assembly assembly)
		{
			if (assembly.EntryPoint == null || assembly.EntryPoint.ReflectedType.Namespace == null)
				return null;
			string name = assembly.EntryPoint.ReflectedType.Namespace;
			Match m = EntryPointNamespaceRegex.Match(name);
			if (m == null || !m.Success)
				return null;
			return m.Groups[0].Captures[0].Value;
		}
	}
}
