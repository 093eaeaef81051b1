using System;

/// <summary>
/// Script data of the device and Facebook authentication responses.
/// </summary>
[Serializable]
public class LoginResponse
{
	public LoginExtra extra;
}

[Serializable]
public class LoginExtra
{
	public long appRateBonus;
}
