using System;

namespace Cytera.Mesa.Gui.TextFinder
{
    /// <summary>
    /// Represents flags used during searches.
    /// </summary>
    [Flags]
    public enum TextFinderFlags
    {
        /// <summary>
        /// Specifies an empty set of behaviors.
        /// </summary>
        None = 0,

        /// <summary>
        /// Specifies that if a match of text is made, the case of the target text and the
        /// matched text must be identical.
        /// </summary>
        MatchCase = 1,

        /// <summary>
        /// Specifies that if a match of text is made, the target text must match an entire word.
        /// </summary> 
        WholeWord = 2,

        /// <summary>
        /// Specifies that the string provided in the 'target' text is a using on of the system's
        /// wildcard characters.
        /// 
        /// In this mode, the asterisk (*) character is a wildcard character representing zero or more
        /// instances of any character. A multiple asterisk is equivalent to the single asterisk.
        /// 
        /// Use of the asterisk at the start of the search strings result in a match  in which the 
        /// match must end at the right of the matched string. In this case, it will return
        /// all strings ending in C.
        /// 
        /// Use of the * at the end of the search string result in a match where the match must begin
        /// at the beginning search string.  In this case, it will return all strings starting with A.
        /// 
        /// Placement of the * in the middle of the search string results in a guarantee that 
        /// the matched search string must begin with the characters on the left of the *
        /// and end with the characters that follow the *.  In this case, it will return all strings
        /// starting with A and ending in C.
        /// 
        /// The question mark (?) character represents any one (and only one) character.
        /// The stats search string a?c?e will match abcde.
        /// 
        /// For example, given the search strings below...
        /// 
        /// Abc       Abc
        /// aaAbc     aaAbc
        /// aaAbcaa   aaAbc
        /// Abcaaaa   Abc
        /// AbcaAbc   Abc
        /// 
        /// ...the strategy of using the wildcards as generator are illustrated
        /// below where that letter being replaced is a blank character.  Note that
        /// in this case, no wildcards are declared by the developer in the test
        /// string, except for "?aA?aAa*b*c*Ab*c", but how the ui would render if 
        /// all letters were replaced by their wildcards.
        /// 
        /// Abc    *A*
        /// aaAbc  *A*
        /// aaAbc  *A*
        /// Abc    *A*
        /// Abc   **A**
        /// Abc   *a?Aa*b*C*Ab*C*
        /// </summary> 
        Wildcards = 8,

        /// <summary>
        /// Specifies that the target text is the form of regular expression.
        /// </summary> 
        RegularExpressions = 4,
    }
}
