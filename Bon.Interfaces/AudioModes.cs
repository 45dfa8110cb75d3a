/*
 * Numbers each audio mode for COM and serialization; Undefined (0) is the default.
 */
using System;
using System.Runtime.InteropServices;

namespace Bon
{
	/// <summary>
	/// 音声モード。
	/// </summary>
	[Guid("D1F4A7B8-5AC9-4601-980C-6CCD1D4796F4")]
	[Serializable]
	[ComVisible(true)]
	public enum AudioModes
	{
		Undefined	=	0,
		Monoral		=	1,
		Dual		=	2,
		Stereo		=	3,
		Surround	=	4,
	}
}
