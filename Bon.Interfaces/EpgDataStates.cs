/*
 * Bit flags for which parts of EPG data are stored; InfomationCompleted is 31, the first five
 * bits, without ContentInfoStored or ScheduleChanged.
 */
using System;
using System.Runtime.InteropServices;

namespace Bon
{
	/// <summary>
	/// EPG 情報の完成状態。
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	[Guid("517EB803-A401-4a59-A0E1-A0F753E76637")]
	[Flags]
	public enum EpgDataStates
	{
		Empty				=	0,
		EventIDStored		=	1,
		ShortInfoStored		=	2,
		ExtendInfoStored	=	4,
		VideoInfoStored		=	8,
		AudioInfoStored		=	16,
		ContentInfoStored	=	32,
		ScheduleChanged		=	64,
		InfomationCompleted	=	31,
	}
}
