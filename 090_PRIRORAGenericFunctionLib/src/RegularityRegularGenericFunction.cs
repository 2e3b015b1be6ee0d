/*
 * Holds a regularity with a regular count, accepting a request only if its count lies within the
 * Min and Max for its regularity and, when a set of valid regularities was given, the regularity
 * is in it.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib;

public abstract class RegularityRegularGenericFunction: GenericFunction
{
	private readonly HashSet<AssignerRegularity> validRegularities;

	protected RegularityRegularGenericFunction(RegularityRegularValueEventArgs initValue, IEnumerable<AssignerRegularity> validRegularities = null) : base(initValue, false)
	{
		// A null list leaves the set null, which accepts every regularity.
		if(validRegularities != null)
			this.validRegularities = new HashSet<AssignerRegularity>(validRegularities);
	}

	internal HashSet<AssignerRegularity> ClearDirectory => validRegularities;

	public RegularityRegularValueEventArgs CurrentRegularityRegularValue => (RegularityRegularValueEventArgs) CurrentValue;

	protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
	{
		bool valid = true;
		RegularityRegularValueEventArgs rrAargs = requestedVal as RegularityRegularValueEventArgs;
		if (rrAargs is null)
			throw new ArgumentException("requestedVal isn't an appropriate RegularityRegularValueEventArgs. Can't check if it needs to be restricted.");
		AssignerRegularity reg = rrAargs.Regularity;
		int regVal = rrAargs.Regular;
		if ( regVal < AssignerRegularityHelper.Min(reg) || regVal > AssignerRegularityHelper.Max(reg))
			valid = false;
		if (validRegularities is not null && !validRegularities.Contains(reg))
			valid = false;
		// A rejected request falls back to InitValue, not to the current value.
		if (!valid)
			return InitValue;
		return requestedVal;
	}
}
