/*
 * Reflection helpers: reads a type's assembly version, builds a type name qualified by its
 * assembly's simple name, and finds a type by full name in the entry assembly and, depth first,
 * the assemblies it references.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Cytera.Mesa.Util
{
	public class TypeUtils
	{
		#region Other Methods

		/// <summary>Returns the version of the given type.</summary>
		/// <param name="type">The type of object for which to return the version.</param>
		/// <returns>The version of the given type.</returns>
		public static Version GetTypeVersion(Type type)
		{
			if (type == null)
			{ // guard against NullPointerExceptions
				return null;
			}

			Assembly assembly = type.Assembly;
			if (assembly == null)
			{
				return null;
			}

			return AssemblyUtils.GetAssemblyVersion(assembly);
		}

		public static string QualifyTypeName(Type type)
		{
			// Gives full name plus simple assembly name without version or culture, e.g. type N.T
			// in assembly A yields "N.T, A".
			return type.FullName + ", " + type.Assembly.GetName().Name;
		}

		public static Type FindType(string typeName)
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			// GetEntryAssembly can return null, for instance when called from unmanaged code; the
			// search then finds nothing.
			if (entryAssembly == null)
			{
				return null;
			}
			return FindType(typeName, entryAssembly, new Hashtable());
		}

		private static Type FindType(string typeName, Assembly assembly, Hashtable searchedAssemblies)
		{
			Type type = assembly.GetType(typeName);
			if (type != null)
			{
				return type;
			}
			// Marked before recursing, so reference cycles end and each assembly is searched at
			// most once.
			searchedAssemblies[assembly] = assembly;

			AssemblyName[] assemblyNames = assembly.GetReferencedAssemblies();
			foreach (AssemblyName assemblyName in assemblyNames)
			{
				Assembly referencedAssembly = Assembly.Load(assemblyName);
				// A Hashtable returns null for a missing key, which marks an assembly not yet
				// searched.
				if (searchedAssemblies[referencedAssembly] == null)
				{
					type = FindType(typeName, referencedAssembly, searchedAssemblies);
					if (type != null)
					{
						return type;
					}
				}
			}
			return null;
		}

		#endregion
	}
}
