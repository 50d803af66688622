using System;

namespace GartaNix
{
    /// <summary>
    /// Describes the stand-in body the wrapper's dummy build gives a member: hidden, or with the
    /// given arguments, return type and body.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class LoopDummyMethodInfoAttribute : Attribute
    {
        public bool IsHidden { get; set; }
        public string DummyBody { get; set; }
        public string DummyArgs { get; set; }
        public string DummyReturnType { get; set; }
    }
}
