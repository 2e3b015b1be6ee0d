/*
 * Holds a set of linked assigner functions and tracks which of them are touched, so a change on
 * one function can be passed to its peers while touched ones are held back. A group can be limited
 * to one input origin id; a null id makes it act on every origin. GetLinkedFunctions builds a
 * fresh list of peers under the lock, and SetTouchState, AddFunction and RemoveFunction keep the
 * touched set and the first toucher up to date.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib;

public class LinkGroup
{
	private readonly HashSet<GenericAssignerFunction> linkedFunctions = [];
	private readonly HashSet<GenericAssignerFunction> touchedFunctions = [];
	private GenericAssignerFunction touchedBy;
	private readonly object dataSync = new();
	private static readonly List<GenericAssignerFunction> nullList = [];

	private readonly int? linkInputOriginId;

	public LinkGroup(int? inputOriginId = null)
	{
		linkInputOriginId = inputOriginId;
	}

	public static bool ActOnId(int? linkInputOriginId, int? inputOriginId)
	{
		// Example: a group with id 3 acts on origin 3 only; a group with a null id acts on any
		// origin, null included.
		return linkInputOriginId == null || inputOriginId == linkInputOriginId;
	}

	private bool AppliesToOrigin(int? inputOriginId)
	{
		return ActOnId(linkInputOriginId, inputOriginId);
	}

	public bool LinkSuspended { get; set; }

	public List<GenericAssignerFunction> GetLinkedFunctions(GenericAssignerFunction inputFunction, int? inputOriginId)
	{
		PriroraAssert.Assert(inputFunction != null);
		List<GenericAssignerFunction> linkedFunctionsCopy = nullList;

		// An empty list comes back when the origin does not match, linking is suspended, or the
		// input itself is held by another function's touch.
		if (AppliesToOrigin(inputOriginId) && !LinkSuspended && !IsHeldByOtherTouch(inputFunction))
		{
			lock (dataSync)
			{
				linkedFunctionsCopy = new List<GenericAssignerFunction>(linkedFunctions.Count);
				foreach (GenericAssignerFunction func in linkedFunctions)
				{
					if (!ReferenceEquals(func, inputFunction) && !IsHeldByOtherTouch(func))
						linkedFunctionsCopy.Add(func);
				}
			}
		}
		PriroraAssert.Assert(linkedFunctionsCopy != null);
		return linkedFunctionsCopy;
	}

	private bool IsHeldByOtherTouch(GenericAssignerFunction func)
	{
		bool ownerSetSomething = false;
		if (func.GenericFunction.AssignedControlTouched)
		{
			ownerSetSomething = ListDeployment(func, out _);
		}
		return ownerSetSomething;
	}

	internal bool ListDeployment(GenericAssignerFunction func, out bool touched)
	{
		bool ownerSetSomething = false;
		lock (dataSync)
		{
			// A touched function counts as held only when it is not the first toucher; the first
			// toucher itself is never held.
			if (touchedFunctions.Count > 0 && !ReferenceEquals(touchedBy, func))
			{
				ownerSetSomething = touchedFunctions.Contains(func);
			}
			touched = touchedBy != null;
		}
		return ownerSetSomething;
	}

	public void SetTouchState(GenericAssignerFunction touchedFunction, bool touched, int? inputOriginId)
	{
		if (AppliesToOrigin(inputOriginId))
		{
			lock (dataSync)
			{
				if (touched)
				{
					// The first function touched stays touchedBy until it is released, even if
					// others are touched later.
					touchedBy ??= touchedFunction;
					touchedFunctions.Add(touchedFunction);
				}
				else
				{
					touchedFunctions.Remove(touchedFunction);
					if (ReferenceEquals(touchedBy, touchedFunction))
						touchedBy = null;
				}
			}
		}
	}

	public void AddFunction(GenericAssignerFunction newLinkedFunction)
	{
		lock (dataSync)
		{
			linkedFunctions.Add(newLinkedFunction);
			HashSet<short> touchedBy = newLinkedFunction.TouchedBy();
			// A function already touched by this group's origin, or by any origin for a null-id
			// group, starts in the touched set without becoming touchedBy.
			if (touchedBy is not null && ( linkInputOriginId is null || touchedBy.Contains((short)linkInputOriginId.Value) ))
			{
				touchedFunctions.Add(newLinkedFunction);
			}
		}
		newLinkedFunction.AddLinkGroup(this);
	}

	public void RemoveFunction(GenericAssignerFunction linkedFunction)
	{
		linkedFunction.RemoveLinkGroup(this);
		lock (dataSync)
		{
			linkedFunctions.Remove(linkedFunction);
			touchedFunctions.Remove(linkedFunction);
			if (ReferenceEquals(touchedBy, linkedFunction))
				touchedBy = null;
		}
	}
}
