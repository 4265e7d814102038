/*
 * Shows either a category's banner image or a rotating set of banners on a UITexture. On click it
 * acts on whichever is current: buying the category, opening a URL or opening an app.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CategoryBanner : MonoBehaviour 
{
	Banner banner;

	ContentsGroupManager manager;

	public void SetInfo( ContentsGroupManager manager, Category category )
	{
		StopAllCoroutines();
		// A null banner is what makes ClickEvent buy the category instead of following a link.
		this.banner = null;
		this.manager = manager;

		UITexture texture = GetComponent<UITexture>();
		Util.GetCacheImage( texture, category.BannerImg );
	}

	public void SetInfo( ContentsGroupManager manager, List<Banner> bannerList )
	{
		this.manager = manager;

		StopAllCoroutines();
		StartCoroutine( SetBanners( bannerList ) );
	}

	private IEnumerator SetBanners( List<Banner> bannerList )
	{
		UITexture texture = GetComponent<UITexture>();

		int idx = 0;
		while( true )
		{
			// Advances every 5 seconds and wraps back to the first banner.
			banner = bannerList[ idx ];

			Util.GetCacheImage( texture, banner.image );
			
			yield return new WaitForSeconds( 5.0f );

			++idx;

			if( idx >= bannerList.Count )
			{
				idx = 0;
			}
		}
	}

	private void ClickEvent( )
	{
		if( banner == null )
		{
			manager.PurchaseCategory();
		}
		else if( banner.linkType == "URL" )
		{
			Util.OpenUrl( banner.linkTarget );
		}
		else if( banner.linkType == "APP" )
		{
			ExternalInterface.Instance.OpenApp( banner.appDetail.GetLinkInfos() );
		}
	}
}
