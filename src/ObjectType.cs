// Kinds of pooled objects that ObjectPoolManager.GetReusableObject hands out.
public enum ObjectType
{
	Coin,
}
