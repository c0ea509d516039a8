#pragma warning disable 1591

namespace OBREREN.Mobile.Droid {
	
	
	/// <summary>
	///  Defines common resources for use across both platforms.
	///  
	///  To include resources in your application:
	///      1. Right-click on your project in Solution Explorer and
	///         select "Add Existing..."
	///      2. Under File Types select "All Files (*.*)"
	///      3. Locate the file you're interested in and Add it
	///  
	///  For further information on Xamarin.Forms resources, please see
	///  http://xamarin.com/forums/showthread.php?t=67621
	/// 
	///  For more information Android resources, please see
	///  http://developer.android.com/guide/topics/resources/index.html
	/// </summary>
	public partial class Resource {
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f0b0000
			public const int image_share_filepaths = 2131886080;
			
			// aapt resource value: 0x7f0b0001
			public const int standalone_badge = 2131886081;
			
			// aapt resource value: 0x7f0b0002
			public const int standalone_badge_gravity_bottom_end = 2131886082;
			
			// aapt resource value: 0x7f0b0003
			public const int standalone_badge_gravity_bottom_start = 2131886083;
			
			// aapt resource value: 0x7f0b0004
			public const int standalone_badge_gravity_top_start = 2131886084;
			
			// aapt resource value: 0x7f0b0005
			public const int standalone_badge_offset = 2131886085;
			
			// aapt resource value: 0x7f0b0006
			public const int xamarin_essentials_fileprovider_file_paths = 2131886086;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
