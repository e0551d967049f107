/*
 * Exposes one call that runs the Community Toolkit's XCT initialization.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
	internal sealed class XCTInitCaller
	{
		public void CallInit() => Xamarin.CommunityToolkit.Helpers.XCT.Init();
	}
}
