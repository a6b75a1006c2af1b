/*
 * Script error types, all derived from ScriptException, each building its message from its
 * arguments. They cover statement shape (word count, sleep length), variable declarations (type,
 * access, const form) and !SngDef rules (constants, type conflicts, saved value and access tags).
 */
using System;
using ExprParser;

namespace StmParser
{
    ///<summary> Ошибка в скрипте </summary>
    public class ScriptException : Exception
    {
        public ScriptException(string text) : base(text)
        {
        }
    }
    
    public class InsufficientStmParamCount : ScriptException
    {
        /// <summary>
        /// par holds the statement's words with its name first, so par.Length counts the name. For
        /// example, a lone "Sleep" reports got 1. par must not be empty.
        /// </summary>
        public InsufficientStmParamCount(Script scr, int expected, string[] par) : base($"{par[0]} needs {expected} words, got {par.Length}")
        {
        }
    }
    
    public class InvalidSleepLengthException : ScriptException
    {
        public InvalidSleepLengthException(Script scr, int ms) : base($"Sleep length can't be negative: {ms}")
        {
        }
    }
    
    public class InvalidVarTypeException : ScriptException
    {
        public InvalidVarTypeException(object context, string type) : base($"Invalid variable type {type}, expected Num or Str")
        {
        }
    }
    
    public class InvalidVarAccessTypeException : ScriptException
    {
        public InvalidVarAccessTypeException(object context, string access) : base($"Invalid variable access {access}, expected readonly or const=expr")
        {
        }
    }
    
    public class InvalidUseOfConstDefException : ScriptException
    {
        public InvalidUseOfConstDefException(object context) : base("A constant is defined as const=expr")
        {
        }
    }
    
    public class ConstExprExpectedException : ScriptException
    {
        /// <summary>
        /// got is printed through ToString, so the message shows the expression that remained after
        /// folding, such as x+1.
        /// </summary>
        public ConstExprExpectedException(string text, OptExprBase got) : base($"{text} is not a constant, it gives {got}")
        {
        }
    }
    
    public class CannotOverrideConstException : ScriptException
    {
        /// <summary>
        /// Script.Optimize throws this when any statement writes a name that is in SngDefConsts.
        /// </summary>
        public CannotOverrideConstException(object context) : base("A !SngDef constant can't be assigned or defined again")
        {
        }
    }
    
    public class ConflictingVarTypesException : ScriptException
    {
        public ConflictingVarTypesException(object context) : base("A !SngDef variable can't be both Num and Str")
        {
        }
    }
    
    public class InvalidSngDefValTException : ScriptException
    {
        public InvalidSngDefValTException(object context) : base("Invalid saved !SngDef value type")
        {
        }
    }
    
    public class InvalidSngDefAccessTException : ScriptException
    {
        public InvalidSngDefAccessTException(object context) : base("Invalid saved !SngDef access type")
        {
        }
    }
}
