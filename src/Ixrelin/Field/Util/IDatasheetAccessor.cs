using System;

namespace Ixrelin.Field.Util
{
    //
    // データシートから取得できる情報
    //
    public interface IDatasheetAccessor
    {
        //
        // GadgetDataSheetのIconTypeの単純取得
        //
        int GetGadgetIconType(String gadgetName);
        
        //
        // RegionMapDataSheetのIconSizeLargeの取得
        //
        float GetRegionMapIconSizeLarge();
        
        //
        // RegionMapDataSheetのIconSizeSmallの取得
        //
        float GetRegionMapIconSizeSmall();
    }
}
