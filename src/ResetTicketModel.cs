/*
 * Serializable reset ticket with an id and a price held as a string.
 */
using System;

[Serializable]
public class ResetTicketModel : ModelBase
{
	public string Id;
	public string Price;
}
