using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.Initializer;

namespace Xamarin.CommunityToolkit.Initializer
{
	/// <summary>
	/// Initializes the Xamarin Community Toolkit support library.
	/// </summary>
	internal sealed class XCTInitCaller
	{
		/// <summary>
		/// Initializes the library.
		/// </summary>
		public void CallInit()
		{
			// Calling into the toolkit keeps its assembly loaded for use from XAML.
			XCT.Init();
		}
	}
}
