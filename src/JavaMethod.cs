using smres_patcher.Patches;
using System;
using System.Collections.Generic;
using System.Text;

namespace smres_patcher
{
    /// <summary>
    /// A smali method reference split into class, name, argument list and return type; any part may
    /// be null when the text leaves it out.
    /// </summary>
    class JavaMethod : IEquatable<JavaMethod>
    {
        public string jClass, jName, jReturn;
        public string[] jArguments;

        private JavaMethod() { }

        /**
         * <summary>Create simple Java method reference (signature) without syntax syntax parsing</summary>
         * <param name="signature">the java method signature/reference</param>
         */
        public JavaMethod(string signature)
        {
            char currentChar;
            int i, r;
            
            // The parse works on the trimmed text, so leading or trailing spaces never reach the
            // class or return parts.
            signature = signature.Trim();            

            //get the fully-qualified path (optional)
            i = signature.IndexOf("->");
            if (i >= 0)
            {
                jClass = signature.Substring(0, i);
                // Skips the two characters of "->" so the name starts after the arrow, e.g.
                // "La/B;->foo()V" sets the name start to index 7.
                i += 2;
            }
            else
            {
                i = 0;
            }

            //get the method name (optional)
            r = signature.IndexOf('(', i);
            // A '(' at index 0 gives no name; the argument loop then starts after it.
            if (r > 0)
            {
                jName = signature.Substring(i, r - i);
                r++; // skip the token '(' in next loops
            }
            else if (r == 0)
            {
                r++; // skip the token '(' in next loops
            }
            else
            {
                // With no '(' the rest is taken as the name; an empty rest becomes null instead of
                // "", so equality treats it as absent.
                jName = signature.Substring(i);
                if (jName.Length < 1)
                {
                    jName = null;
                }
            }

            // Only reached with r == -1, when no '(' follows; jArguments and jReturn then stay
            // null.
            if (r < 0)
            {
                // has not arguments or return
                return;
            }

            // offset to the token ')'
            i = signature.IndexOf(')', r);
            // A missing ')' leaves jArguments null, which differs from "()" that yields an empty
            // array.
            if (i < 1)
            {
                // has incompleted arguments or empty arguments
                return;
            }

            // return type (optional)
            jReturn = signature.Substring(i + 1);
            if (jReturn.Length < 1)
            {
                jReturn = null;
            }

            //arguments
            int dimensions = 0;
            int tokenSize;
            string currentToken;
            List<string> foundArguments = new List<string>();

            while (r < i)
            {
                currentChar = signature[r];

                // Spaces, tabs and 'ÿ' between argument tokens are dropped, so "(I J)" and "(IJ)"
                // parse the same.
                switch (currentChar)
                {
                    // probably a tab
                    case '\t':
                    // array utf16 space
                    case ' ':
                    // may be a non-unicode space
                    case 'ÿ':
                        r++;
                        continue;
                    
                    // fully-qualified path
                    case 'L':
                        tokenSize = signature.IndexOf(';', r + 1);
                        if (tokenSize < 0)
                        {
                            throw new FormatException("invalid method signature (missing token ; in the fully-qualified class name): "
                                + signature);
                        }

                        // translate to array index
                        tokenSize -= r - 1;
                        break;

                    // array token
                    case '[':
                        r++;
                        dimensions++;
                        continue;

                    // primitive (size = 1)
                    default:
                        tokenSize = 1;
                        break;
                }


                currentToken = signature.Substring(r, tokenSize);

                // Each '[' seen before a type is added back in front of it, so "[[I" stays one
                // argument and not three.
                if (dimensions > 0)
                {
                    // limitation of Dalvik, but if is a very big array
                    // is not medieval
                    if (dimensions > 255)
                    {
                        throw new FormatException("invalid signature (multi-dimension array maximum 255):"
                            + signature);
                    }

                    currentToken = new string('[', dimensions) + currentToken;
                    // Reset so the next argument does not inherit this one's dimensions.
                    dimensions = 0; // reset
                }

                foundArguments.Add(currentToken);

                // next argument
                r += tokenSize;
            }

            jArguments = foundArguments.ToArray();
        }

        /// <summary>
        /// Always writes "-&gt;" even with no class; a null argument list drops the parentheses,
        /// and a space then goes before the return type.
        /// </summary>
        public override string ToString()
        {
            StringBuilder pbuilder = new StringBuilder();

            if (jClass != null)
            {
                // fully-qualified class name
                pbuilder.Append(jClass);
            }

            pbuilder.Append("->");

            if (jName != null)
            {
                // method name
                pbuilder.Append(jName);
            }

            if (jArguments != null)
            {
                pbuilder.Append('(');

                foreach (string arg in jArguments)
                {
                    // write all arguments from a wrapper
                    // why use arguments wrapper?
                    // for remove unecesary space or charaters
                    // in strings that are not java arguments
                    pbuilder.Append(arg);
                }

                pbuilder.Append(')');
            }

            if (jReturn != null)
            {
                if (jArguments == null)
                {
                    // if has not argumens
                    // add space
                    pbuilder.Append(' ');
                }

                pbuilder.Append(jReturn);
            }

            return pbuilder.ToString();
        }


        /// <summary>
        /// Uses exact comparison, so two references that both lack the same part compare as
        /// different, not equal.
        /// </summary>
        public static bool operator == (JavaMethod obj1, JavaMethod obj2)
        {
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            else if ((object)obj1 == null || (object)obj2 == null)
            {
                return false;
            }

            return obj1.Equals(obj2, true, true);
        }

        public static bool operator !=(JavaMethod obj1, JavaMethod obj2)
        {
            return !(obj1 == obj2);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as JavaMethod);
        }

        public bool Equals(JavaMethod other)
        {
            return Equals(other, true, true);
        }

        /// <summary>
        /// exact: a part missing on both sides makes the result false, or throws when
        /// allowIncompleteDefinition is false. Otherwise only parts present on both sides are
        /// compared, so a reference with just a name matches every method of that name.
        /// </summary>
        public bool Equals(JavaMethod other, bool exact, bool allowIncompleteDefinition)
        {
            if ((object)other == null)
            {
                return false;
            }
            else if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (exact &&
                (
                    (jName == null && other.jName == null) || // check if both are empty
                    (jClass == null && other.jClass == null) || 
                    (jArguments == null && other.jArguments == null) ||
                    (jReturn == null && other.jReturn == null)
                )
            )
            {
                if (allowIncompleteDefinition)
                {
                    // consider both null pointer fields as different in name-only scenario
                    return false;
                }

                throw new InvalidOperationException("Both methods are incompleted");
            }


            // result counts the parts present on both sides, and each part that matches subtracts
            // one; 0 means every compared part matched.
            int result = 0;
            bool nameExists, classExists, argsExists, returnExists;

            nameExists = jName != null && other.jName != null;
            classExists = jClass != null && other.jClass != null;
            argsExists = jArguments != null && other.jArguments != null;
            returnExists = jReturn != null && other.jReturn != null;

            if (nameExists) result++;
            if (classExists) result++;
            if (argsExists) result++;
            if (returnExists) result++;


            if (result < 1)
            {
                // Nothing to compare; this throws even on the non-exact path used by call
                // matching.
                throw new InvalidOperationException("Both instances are empty");
            }
            

            // obj1.name == obj2.name && obj1.class == obj2.class && obj1.args == obj2.args && obj1.return == obj2.return
            // result = 4


            if (nameExists && jName == other.jName)
            {
                // result = 3
                result--;
            }

            if (classExists && jClass == other.jClass)
            {
                // result = 2
                result--;
            }

            if (argsExists && Utils.ArrayAreEquals(jArguments, other.jArguments))
            {
                // result = 1
                result--;
            }

            if (returnExists && jReturn == other.jReturn)
            {
                // result = 0
                result--;
            }

            // comparison results
            return result == 0;
        }

        /// <summary>
        /// Hashes the argument array by its contents, so two references parsed from the same text
        /// hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = unchecked(-894792381 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(jClass);
            hash = -1521134295 * hash + EqualityComparer<string>.Default.GetHashCode(jName);
            hash = -1521134295 * hash + (jArguments != null ? string.Concat(jArguments).GetHashCode() : 0);
            return -1521134295 * hash + EqualityComparer<string>.Default.GetHashCode(jReturn);
        }

        /// <summary>
        /// Copies the argument array so editing the clone's arguments leaves this one unchanged.
        /// </summary>
        internal JavaMethod Clone()
        {
            JavaMethod clone = new JavaMethod();
            clone.jClass = jClass;
            clone.jName = jName;
            clone.jArguments = jArguments != null ? new string[jArguments.Length] : null;
            clone.jReturn = jReturn;

            if (jArguments != null)
            {
                Array.Copy(jArguments, clone.jArguments, jArguments.Length);
            }

            return clone;
        }
    }
}
