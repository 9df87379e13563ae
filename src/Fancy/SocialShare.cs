/*
 * Lazy singleton wrapper around HandyShare. Registering the share platform with its app id happens
 * once, in the constructor that the first Instance() call runs. Image shares are then sent with a
 * fixed "title".
 */
namespace Fancy
{
	public class SocialShare
	{
		private SocialShare()
		{
			// register Weixin access appid 
			 HandyShare.RegisterPlatform( HandyShare.RegisterPlatformType.Weixin, "YOUR_WEIXIN_APP_ID" );
		}
		private static SocialShare _instance = null;
		public static SocialShare Instance()
		{
			// Only the first call builds the instance, so the registration never repeats.
			if(_instance == null)
			{
				_instance = new SocialShare();
			}
			return _instance;
		}

		public void ShareImageToWeixin(string imageFilePath)
		{
			ShareImage(HandyShare.ShareTo.Weixin, imageFilePath);
		}
		public void ShareImageToWeixinMoments(string imageFilePath)
		{
			ShareImage(HandyShare.ShareTo.WeixinMoments, imageFilePath);
		}

        public void ShareImage(HandyShare.ShareTo shareTo,  string imageFilePath)
        {
            // The title is the same fixed text for every destination.
            HandyShare.ShareImage(shareTo, imageFilePath,  "title");
        }
    }
}
