#pragma warning disable 1591

namespace App.Escola.IE.Droid {
	
	
	/// <summary>
	///  defines a symbolic resource name for the identifier of an application resource
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
