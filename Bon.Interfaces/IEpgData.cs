using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon
{
    /// <summary>
    /// Electronic program guide information.
    /// </summary>
    [Guid("9A790CF4-114D-497d-9249-25EA8468FB2D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IEpgData
    {
        /// <summary>
        /// Gets EPG data completion status for program guide information record.
        /// </summary>
        EpgDataStates EpgDataStatus
        {
            // Members of a dual interface are laid out in declaration order, so reordering,
            // inserting or removing members here breaks COM clients already compiled against the
            // type library. This getter returns the enumeration as a plain 32-bit integer.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets Program ID.
        /// </summary>
        int ProgramID
        {
            // Returned as a 32-bit signed integer (I4).
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets start time.
        /// </summary>
        DateTime StartTime
        {
            // DateTime is returned with UnmanagedType.Struct rather than the default marshaling.
            // Changing this attribute changes the COM signature that clients bind to.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Gets end time.
        /// </summary>
        DateTime EndTime
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Is scrambled?
        /// </summary>
        bool IsScrambled
        {
            // VariantBool marshals true as -1 and false as 0. This is what script and automation
            // clients expect, unlike a 4-byte Win32 BOOL.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// An event title for program guide information.
        /// </summary>
        string EventTitle
        {
            // Returned as a BSTR. The COM caller owns the returned string and must free it.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// An event information for program guide information.
        /// </summary>
        string EventInfo
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// An event deatil information for program guide information.
        /// </summary>
        string EventDetail
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Program video vertical resolution.
        /// </summary>
        int VideoResolution
        {
            // Holds the vertical resolution only, not a width-by-height pair.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Is program video with progressive scan?
        /// </summary>
        bool IsVideoProgressive
        {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Is program video with wide aspect ratio?
        /// </summary>
        bool IsVideoAspectWide
        {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Is program video with pan and scan?
        /// </summary>
        bool IsVideoPanAndScan
        {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Program audio mode.
        /// Gets the attribute that corrensponds to a value of the Bon.AudioModes enumeration this property returns.
        /// </summary>
        AudioModes AudioMode
        {
            // Returned as an I4, so any AudioModes value must fit in 32 bits.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program genre code.
        /// </summary>
        int Genre
        {
            // Genre is a single combined code. GetGenreLevel1 and GetGenreLevel2 give the
            // per-index parts.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Gets genre code level 1.
        /// </summary>
        /// <param name="index">Index of genre code.</param>
        /// <returns>Genre code (level 1).</returns>
        [return: MarshalAs(UnmanagedType.I4)]
        int GetGenreLevel1([In, MarshalAs(UnmanagedType.I4)] int index);

        /// <summary>
        /// Gets genre code level 2.
        /// </summary>
        /// <param name="index">Index of genre code.</param>
        /// <returns>Genre code (level 2).</returns>
        [return: MarshalAs(UnmanagedType.I4)]
        int GetGenreLevel2([In, MarshalAs(UnmanagedType.I4)] int index);
    }
}
