using System;

/// <summary>
/// Content of the GOLD_TRANSFER message.
/// </summary>
[Serializable]
public class GoldTransferHelper
{
	public TransactionInfo transaction;
}
