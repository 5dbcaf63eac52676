/*
 * Reads field settings from the data sheets. A gadget's icon type is its record's capacity, or 0
 * when no record matches, and the region map icon sizes are resident floats defaulting to 100 and
 * 80.
 */
using Ixrelin.DataSheet;

namespace Ixrelin.Field.Util
{
	public class	Datasheet_DatasheetAccessor : IDatasheetAccessor
	{
		public Datasheet_DatasheetAccessor()
		{
		}
		
		public int GetGadgetIconType( string gadgetName )
		{
			RecordSheet10.DataRecord	elementGadget = Api.GetElementGadget( gadgetName );
			if( elementGadget == null )
			{
				return	0;
			}
			
			return	elementGadget.GetCapacity();
		}

		public float GetRegionMapIconSizeLarge()
		{
			return	Api.GetResidentFloat( "RegionMapIconSizeLarge", 100.0f );
		}
		
		public float GetRegionMapIconSizeSmall()
		{
			return	Api.GetResidentFloat( "RegionMapIconSizeSmall", 80.0f );
		}
	}
}
