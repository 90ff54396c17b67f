/*
 * Holds one entry of the score response and orders entries by score, highest first, for List.Sort.
 * Both Equals overloads compare only the score, so two players with the same score count as equal.
 */
using System;

public class RankingDescriptor : IEquatable<RankingDescriptor>, IComparable<RankingDescriptor>
{
	public int score;
	public string facebookId;
	public string name;

	public override bool Equals (System.Object obj)
	{
		return this.score == ((RankingDescriptor)obj).score;
	}

	public int CompareTo(RankingDescriptor compareDescriptor)
	{
		// A null value means that this object is greater.
		if (compareDescriptor == null)
		{
			return 1;
		}
		else
		{
			// Negating the comparison gives descending order. For example, 90 against 50 yields
			// -1, so 90 sorts first.
			return this.score.CompareTo (compareDescriptor.score) * -1;
		}
	}

	public bool Equals(RankingDescriptor other) 
	{
		if (other == null) 
		{
			return false;
		}
		
		return this.score.Equals (other.score);
	}
}
