/*
 * Holds one flat serializable notification: about and action strings, promo, product and boost ids
 * with their amounts, percents and usage counts, then title, body, redirect link and game version.
 */
using System;

[Serializable]
public class PushNotification
{
    public string about;
    public string action;
    public string promoId;
    public string productId;
    public string boostId;
    public long goldProductAmount;
    public long bonusAmount;
    public float goldPromoPercent;
    public float xpBoostPercent;
    public float jackpotBoostPercent;
    public int xpBoostUsage;
    public int jackpotBoostUsage;
    public string title;
    public string body;
    public string redirectLink;
    public string gameVersion;
}
