using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Bon.Remoting
{
    /// <summary>
    /// Program information.
    /// </summary>
    [Guid("93098A2C-8D3A-4ca7-9B1A-6CCAEAE7F316")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public interface IRemoteProgramInformation
    {
        /// <summary>
        /// Service ID.
        /// </summary>
        [Category("Program Information")]
        [Description("Service ID.")]
        int ServiceID
        {
            // This interface flattens IProgramInformation and IEpgData into one remote object, so
            // a single remote call yields all of its fields.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's video ID.
        /// </summary>
        [Category("Program Information")]
        [Description("Program's video ID.")]
        int ProgramVideoID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's audio ID.
        /// </summary>
        [Category("Program Information")]
        [Description("Program's audio ID.")]
        int ProgramAudioID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's PCR ID.
        /// </summary>
        [Category("Program Information")]
        [Description("Program's PCR ID.")]
        int ProgramPcrID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's service name.
        /// </summary>
        [Category("Program Information")]
        [Description("Program's service name.")]
        string ServiceName
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// This information completion status.
        /// </summary>
        [Category("Program Information")]
        [Description("This information completion status.")]
        EpgDataStates EpgDataStatus
        {
            // Shows how complete the EPG fields below are.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program ID.
        /// </summary>
        [Category("Event ID")]
        [Description("Program ID.")]
        int ProgramID
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's start time.
        /// </summary>
        [Category("Event ID")]
        [Description("Program's start time.")]
        DateTime StartTime
        {
            // Returned with UnmanagedType.Struct.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Program's end time.
        /// </summary>
        [Category("Event ID")]
        [Description("Program's end time.")]
        DateTime EndTime
        {
            // Returned with UnmanagedType.Struct.
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Is program scrambled?
        /// </summary>
        [Category("Event ID")]
        [Description("Is program scrambled?")]
        bool IsScrambled
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Program's title.
        /// </summary>
        [Category("Short Information")]
        [Description("Program's title.")]
        string EventTitle
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Program's information.
        /// </summary>
        [Category("Short Information")]
        [Description("Program's information.")]
        string EventInfo
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Program's information. (Detail)
        /// </summary>
        [Category("Extend Information")]
        [Description("Program's information. (Detail)")]
        string EventDetail
        {
            // Returned as a BSTR.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Program's video vertical resolution.
        /// </summary>
        [Category("Video Information")]
        [Description("Program's video vertical resolution.")]
        int VideoResolution
        {
            // Holds the vertical resolution only.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Is program video with progressive scan?
        /// </summary>
        [Category("Video Information")]
        [Description("Is program video with progressive scan?")]
        bool IsVideoProgressive
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Is program video with wide aspect ratio?
        /// </summary>
        [Category("Video Information")]
        [Description("Is program video with wide aspect ratio?")]
        bool IsVideoAspectWide
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Is program video with pan and scan?
        /// </summary>
        [Category("Video Information")]
        [Description("Is program video with pan and scan?")]
        bool IsVideoPanAndScan
        {
            // Returned as a VariantBool.
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Program's audio mode.
        /// </summary>
        [Category("Audio Information")]
        [Description("Program's audio mode.")]
        AudioModes AudioMode
        {
            // Returned as an I4.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }

        /// <summary>
        /// Program's genre code.
        /// </summary>
        [Category("Content Information")]
        [Description("Program's genre code.")]
        int Genre
        {
            // Holds the combined genre code; there are no per-level accessors here.
            [return: MarshalAs(UnmanagedType.I4)]
            get;
        }
    }
}
