#pragma warning disable 1591

namespace Microsoft.Office.Interop.Excel
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// TypeIdentifier makes the runtime treat this enum as equivalent to any type with the same
    /// scope and identifier. The member values are passed to Excel unchanged.
    /// </summary>
    [TypeIdentifierAttribute("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlWindowState")]
    public enum XlWindowState
    {
        
        xlMaximized = -4137,
        
        xlMinimized = -4140,
        
        xlNormal = -4143,
    }

    /// <summary>
    /// With DefaultMember, _Default is the default member of the interface.
    /// </summary>
    [ComImport()]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [TypeIdentifierAttribute()]
	[DefaultMember("_Default")]
    public interface _Application
    {
        
        /// <summary>
        /// Each accessor's DispId must match its property's DispId.
        /// </summary>
        [DispId(0)]
        string _Default
        {
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
			[DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispId(558)]
        bool Visible
        {
            // LCIDConversion(0) makes the runtime pass a locale ID as the first unmanaged
            // argument.
            [LCIDConversion(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
			[DispId(558)]
            get;
            [LCIDConversion(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
			[DispId(558)]
            [param: In()]
            set;
        }
        
        [DispId(396)]
        XlWindowState WindowState
        {
            [LCIDConversion(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
			[DispId(396)]
            get;
            [LCIDConversion(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
			[DispId(396)]
            [param: In()]
            set;
        }
    }
}
