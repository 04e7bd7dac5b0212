// Stand-in for the MyCard payment SDK's C# namespace, which MainControl names and calls nothing in;
// the payment page itself is behind AndroidJavaClass (stubs/Phone). C# knows a namespace only by
// a type in it, hence the one empty class.
namespace MyCard.Purchase
{
	internal static class Purchase
	{
	}
}
