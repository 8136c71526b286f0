#pragma warning disable 1591

namespace ZenvoNo.Mobile.Droid {
	
	
	/// <summary>
	///  Fallback stub class for the the Java activity ZenvoNo.Mobile.Android.MainActivity.
	/// 
	///  Resource.Designer is a fallback class to provide code-completion and compilation
	///  when the Xamarin.Android Designer is unable to run.
	/// 
	///  Each time Xamarin.Android's Designer (or build) is run, this file is overwritten.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		private Resource() {
		}
		
		public partial class Style {
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
