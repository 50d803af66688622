/*
 * Keeps one mission's counter and target, and marks it completed once the counter reaches a
 * positive target. Counts change only while MissionManager reports this mission as the active one,
 * and a completed item ignores any further counts.
 */
using System;

[Serializable]
public class MissionItem
{
	#region Constant
	#endregion

	#region Variable
	private MissionID id;
	private int record;
	private int target;
	private bool isCompleted;
	#endregion

	#region Properties
	public MissionID ID				{ get { return id; } }
	/// <summary>
	/// Record over target, e.g. 3 of 10 gives 0.3; it can pass 1 when a count overshoots: target
	/// 10, record 8, Increase(5) gives 1.3.
	/// </summary>
	public float Progress			{ get { return (float) record / target; } }
	public int Record				{ get { return record; } }
	public int Target				{ get { return target; } }
	public bool IsCompleted			{ get { return isCompleted; } }
	#endregion

	#region Constructor
	public MissionItem(MissionID id, int record, int target)
	{
		this.id = id;
		this.record = record;
		this.target = target;
		this.isCompleted = false;
	}
	#endregion

	#region Public Func
	public void Increase(int amount)
	{
		if (id != MissionManager.Instance.ActiveMissionID) return;
		if (isCompleted) return;

		record += amount;
		Verify();
	}

	public void Set(int amount)
	{
		if (id != MissionManager.Instance.ActiveMissionID) return;
		if (isCompleted) return;

		record = amount;
		Verify();
	}

	public void ForceComplete()
	{
		isCompleted = true;
	}
	#endregion

	#region Utilities
	private void Verify()
	{
		// A target of 0 or less never completes by counting; only ForceComplete ends such an item.
		if (target > 0 && record >= target)
		{
			isCompleted = true;
		}
	}
	#endregion
}
