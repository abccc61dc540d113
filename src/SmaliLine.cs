using System;

namespace smres_patcher
{
    /// <summary>
    /// One source line with its opcode and, for invoke and move-result lines, the parsed registers
    /// and called method.
    /// </summary>
    class SmaliLine
    {
        public SmaliOPCodes OPCode;
        public string line, lineTrimed;
        public JavaMethod method;
        public string[] registers;
        public string registerInstance;
        public bool annotationStart, annotationEnd;
        /// <summary>
        /// Separator of range register syntax, e.g. "{v0 .. v3}".
        /// </summary>
        public const string RANGE_REGISTERS = "..";

        private SmaliLine() { }

        public SmaliLine(string smaliLine)
        {
            this.line = smaliLine;
            ParseAgainManaged();
        }

        /// <summary>
        /// A line that cannot be parsed is marked LineDeleted so later patches skip it; its text is
        /// kept.
        /// </summary>
        public void ParseAgain()
        {
            try
            {
                ParseAgainManaged();
            }
            catch (Exception ex)
            {
                OPCode = SmaliOPCodes.LineDeleted;
                Console.Error.WriteLine("This smali line will be ignored in next patches: " + ex.Message);
                Console.Error.WriteLine(line);
            }
        }

        private void ParseAgainManaged()
        {
            // A null line is a deleted line: every parsed field is cleared so matching finds
            // nothing.
            if (line == null)
            {
                OPCode = SmaliOPCodes.LineDeleted;

                this.method = null;
                this.lineTrimed = null;
                this.registers = null;
                this.registerInstance = null;
                return;
            }

            // OPCode is reset because this may run again on a changed line.
            this.lineTrimed = line.TrimStart();
            OPCode = SmaliOPCodes.Unknown;

            if (lineTrimed.Length == 0)
            {
                OPCode = SmaliOPCodes.EmptyLine;
                return;
            }

            if (lineTrimed[0] == '#')
            {
                OPCode = SmaliOPCodes.Comment;
                return;
            }

            if (lineTrimed[0] == '.')
            {
                // identify annotation lines
                StringComparison comp = StringComparison.OrdinalIgnoreCase;
                
                // A one-line annotation both starts and ends on this line; only then is
                // annotationEnd set alongside annotationStart.
                annotationStart = lineTrimed.StartsWith(".annotation", comp);
                
                if (annotationStart)
                {
                    annotationEnd = lineTrimed.EndsWith(".end annotation", comp);
                }
                else
                {
                    annotationEnd = lineTrimed.Equals(".end annotation", comp);
                }
                
                // The end line of an annotation is labelled Directive, not MethodStart or
                // MethodEnd.
                if (annotationStart)
                {
                    OPCode = SmaliOPCodes.Annotation;
                    return;
                }
                else if (!annotationEnd)
                {
                    // within annotation-end there are all sort of invalid and valid tokens
                    // that could confuse the intructions handlers (long but necessary evil code)

                    if (lineTrimed.StartsWith(".method", comp))
                    {
                        OPCode = SmaliOPCodes.MethodStart;
                        return;
                    }
                    if (lineTrimed.Equals(".end method", comp))
                    {
                        OPCode = SmaliOPCodes.MethodEnd;
                        return;
                    }
                }

                OPCode = SmaliOPCodes.Directive;
                return;
            }

            if (lineTrimed[0] == ':')
            {
                OPCode = SmaliOPCodes.Label;
                return;
            }

            // Lines without a space, e.g. "return-void", stay Unknown and keep no registers.
            int invokeCmdLen = this.lineTrimed.IndexOf(' ');
            if (invokeCmdLen < 0) return;

            string opcode = this.lineTrimed.Substring(0, invokeCmdLen).Trim().ToLower();

            // read OP-Code
            switch (opcode)
            {
                // invoke-*
                case "invoke-static":
                    OPCode = SmaliOPCodes.InvokeStatic;
                    break;
                case "invoke-virtual":
                    OPCode = SmaliOPCodes.InvokeVirtual;
                    break;
                case "invoke-super":
                    OPCode = SmaliOPCodes.InvokeSuper;
                    break;
                case "invoke-direct":
                    OPCode = SmaliOPCodes.InvokeDirect;
                    break;
                case "invoke-interface":
                    OPCode = SmaliOPCodes.InvokeInterface;
                    break;
                case "move-exception":
                    OPCode = SmaliOPCodes.MoveException;
                    break;

                //invoke-*/range
                case "invoke-virtual/range":
                    OPCode = SmaliOPCodes.InvokeVirtual_Range;
                    break;
                case "invoke-super/range":
                    OPCode = SmaliOPCodes.InvokeSuper_Range;
                    break;
                case "invoke-direct/range":
                    OPCode = SmaliOPCodes.InvokeDirect_Range;
                    break;
                case "invoke-static/range":
                    OPCode = SmaliOPCodes.InvokeStatic_Range;
                    break;
                case "invoke-interface/range":
                    OPCode = SmaliOPCodes.InvokeInterface_Range;
                    break;

                //move-*
                case "move-result":
                    OPCode = SmaliOPCodes.MoveResult;
                    break;
                case "move-result-object":
                    OPCode = SmaliOPCodes.MoveResultObject;
                    break;
                case "move-result-wide":
                    OPCode = SmaliOPCodes.MoveResultWide;
                    break;

                default:
                    OPCode = SmaliOPCodes.Unknown;
                    break;
            }

            int r;
            bool rangeArgs = false;

            switch(OPCode)
            {
                case SmaliOPCodes.Unknown:
                case SmaliOPCodes.Directive:
                    return; // invalid line, ignore

                case SmaliOPCodes.MoveResult:
                case SmaliOPCodes.MoveResultWide:
                case SmaliOPCodes.MoveResultObject:
                case SmaliOPCodes.MoveException:
                    // The single operand after the opcode is the target register, e.g. "v0".
                    this.registers = new string[] {
                        this.lineTrimed.Substring(invokeCmdLen + 1).TrimStart()
                    };
                    return;

                case SmaliOPCodes.InvokeInterface_Range:
                case SmaliOPCodes.InvokeStatic_Range:
                case SmaliOPCodes.InvokeDirect_Range:
                case SmaliOPCodes.InvokeSuper_Range:
                case SmaliOPCodes.InvokeVirtual_Range:
                    rangeArgs = true;
                    break;

                case SmaliOPCodes.InvokeStatic:
                case SmaliOPCodes.InvokeVirtual:
                case SmaliOPCodes.InvokeSuper:
                case SmaliOPCodes.InvokeDirect:
                case SmaliOPCodes.InvokeInterface:
                    break; // valid, continue

                default:
                    return;
            }
            
            

            // offsets
            int i = this.lineTrimed.IndexOf('{', invokeCmdLen);
            r = this.lineTrimed.IndexOf('}', i);

            // registers
            this.registers = this.lineTrimed.Substring(i + 1, r - i - 1)/*inside the {}*/.Split(',');
            for (i = 0; i < this.registers.Length; i++)
            {
                this.registers[i] = this.registers[i].Trim();
            }
            

            // check for range style
            if (rangeArgs && this.registers.Length == 1 && this.registers[0].Contains(RANGE_REGISTERS))
            {
                // remove null; registers offset start from 0
                // but smali counts from 1. 3 register = .registers 4

                int mid = this.registers[0].IndexOf(RANGE_REGISTERS);

                // example: {p0..p4}
                string r0 = this.registers[0].Substring(0, mid)/*without ..*/.Trim();
                string r1 = this.registers[0].Substring(mid + RANGE_REGISTERS.Length).Trim();

                // expand range into normal registers
                if (r0 == r1)
                {
                    this.registers = new string[] { r0 };
                }
                else
                {
                    // The prefix letter is reused and the numbers counted up, e.g. "v2 .. v5"
                    // gives v2, v3, v4, v5; range calls allow register numbers up to 65535.
                    char i0 = r0[0];
                    int n0 = ushort.Parse(r0.Substring(1));
                    int n1 = ushort.Parse(r1.Substring(1));

                    this.registers = new string[n1 - n0 + 1 /* n1 first value */ /* there is a more simple method? */];

                    for (i = 0; i < this.registers.Length; i++)
                    {
                        this.registers[i] = i0 + "" + (n0 + i);
                    }
                }
            }

            // Only non-static calls pass the object as the first register; it is moved to
            // registerInstance so registers keep just the method arguments.
            switch (OPCode)
            {
                // Static Methods not have instance registers
                case SmaliOPCodes.InvokeStatic:
                case SmaliOPCodes.InvokeStatic_Range:
                    break;
                default:
                    if (this.registers.Length < 1)
                    {
                        throw new FormatException("Method invocation without instance register");
                    }

                    this.registerInstance = this.registers[0];

                    // shift all registers (without the instance)
                    string[] newRegisters = new string[this.registers.Length - 1];
                    if (newRegisters.Length > 0)
                    {
                        Array.Copy(this.registers, 1, newRegisters, 0, newRegisters.Length);
                    }

                    this.registers = newRegisters;
                    break;
            }


            // get class, method, arguments and return
            r = this.lineTrimed.IndexOf(',', r);

            // create signature
            this.method = new JavaMethod(this.lineTrimed.Substring(r + 1));
        }

        /// <summary>
        /// Copies registers and method, so a patch can change the clone without changing the
        /// original line.
        /// </summary>
        internal SmaliLine Clone()
        {
            SmaliLine clone = new SmaliLine();
            clone.OPCode = OPCode;
            clone.line = line;
            clone.lineTrimed = lineTrimed;
            clone.method = method;
            clone.registers = registers != null? new string[registers.Length] : null;
            clone.registerInstance = registerInstance;
            clone.annotationStart = annotationStart;
            clone.annotationEnd = annotationEnd;

            if (registers != null)
            {
                Array.Copy(registers, clone.registers, registers.Length);
            }

            if (method != null)
            {
                clone.method = method.Clone();
            }

            return clone;
        }

        public override string ToString()
        {
            return lineTrimed;
        }
    }
}
