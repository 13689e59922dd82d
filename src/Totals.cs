/*
 * Plain counters of sessions, payments made and the total paid.
 */
using UnityEngine;

public class Totals
{
	public int sessions;
	public int paymentsMade;
	public int paidTotal;
}
