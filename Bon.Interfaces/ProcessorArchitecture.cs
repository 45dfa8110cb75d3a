using System;
using System.Runtime.InteropServices;

namespace Bon
{
    /// <summary>
    /// Specifies logical kind of processor.
    /// </summary>
    [Guid("C645254E-CD63-4caf-B33A-551B57035081")]
    [ComVisible(true)]
    public enum ProcessorArchitecture : ushort
    {
        /// <summary>
        /// Intel-based 32-bit processor.
        /// </summary>
        INTEL = 0x0000,

        /// <summary>
        /// MIPS processor.
        /// </summary>
        MIPS = 0x0001,

        /// <summary>
        /// ALPHA processor.
        /// </summary>
        ALPHA = 0x0002,

        /// <summary>
        /// Power PC processor.
        /// </summary>
        PPC = 0x0003,

        /// <summary>
        /// Hitachi Super-H processor.
        /// </summary>
        SHX = 0x0004,

        /// <summary>
        /// ARM Advanced RISC Machines(ARM).
        /// </summary>
        ARM = 0x0005,

        /// <summary>
        /// Intel Itanium-based 64-bit processor.
        /// </summary>
        IA64 = 0x0006,

        /// <summary>
        /// ALPHA 64-bit processor. This value is defined in Windows SDK Ver.6A but not implemented yet.
        /// </summary>
        ALPHA64 = 0x0007,

        /// <summary>
        /// MSIL is architecture independent.
        /// </summary>
        MSIL = 0x0008,

        /// <summary>
        /// Intel 64-bit processors.
        /// </summary>
        AMD64 = 0x0009,

        /// <summary>
        /// 32-bit processor on 64-bit Windows.
        /// </summary>
        IA32onWin64 = 0x000A,
    }
}
