using System;
using Cytera.Mesa.Util;

namespace Cytera.Mesa.Util
{
    /// <summary>
    /// Finds the first acceptable name by trying the base name first and then numbered variants.
    /// </summary>
    public class UniqueNameGenerator
    {
        #region Constructors

        public UniqueNameGenerator()
        {}

        #endregion

        public delegate bool NameAcceptable(string tryName, params object[] args);

        /// <summary>
        /// Returns a name, for which your argument-specific implementation of NameAcceptable returns true.
        /// Priority goes to returning 'baseName', followed by '[baseName] ({2..infinity})'.
        /// </summary>
        /// <param name="nameAcceptable"></param>
        /// <param name="args">argument(s) passed to nameAcceptable</param>
        /// <returns></returns>
        public string GenerateUniqueName(string baseName, NameAcceptable nameAcceptable, params object[] args)
        {
            // For example, with baseName "Report" the candidates are "Report", then "Report (2)",
            // "Report (3)" and so on.
            return GenerateUniqueName(baseName, baseName + " ({0})", nameAcceptable, args);
        }

        /// <summary>
        /// Returns a name, for which your argument-specific implementation of NameAcceptable returns true.
        /// Priority goes to returning 'baseName', followed by
        /// [baseNameNumberedFormat with {0} replaced by 2..infinity.
        /// </summary>
        /// <param name="nameAcceptable"></param>
        /// <param name="args">argument(s) passed to nameAcceptable</param>
        /// <returns></returns>
        public string GenerateUniqueName(string baseName, string baseNameNumberedFormat, NameAcceptable nameAcceptable, params object[] args)
        {
            if (nameAcceptable(baseName, args))
            {
                return baseName;
            }

            // Numbering starts at 2, since the plain base name counts as the first.
            int counter = 2;
            // Loops until the callback accepts a name; if it never does, this never returns, and
            // the counter eventually overflows.
            while (true)
            {
                // The format must contain {0}; without it every candidate is the same string and
                // the loop cannot succeed.
                string path = String.Format(baseNameNumberedFormat, counter);
                if (nameAcceptable(path, args))
                {
                    return path;
                }
                counter++;
            }
        }
    }
}
