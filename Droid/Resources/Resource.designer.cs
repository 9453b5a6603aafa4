#pragma warning disable 1591

namespace Solmedex.Droid {
	
	
	/// <summary>
	///  Stub class to help build ignore errors for the Visual Studio Generated class
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.0.73")]
	public partial class Resource {
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
