#pragma warning disable 1591

namespace WelvoRix
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
#pragma warning restore 1591
