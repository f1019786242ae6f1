/*
 * Collects MAPI property tags for GetProps or SetColumns. Each string tag is added twice, in its
 * ANSI and Unicode forms.
 */
using System.Collections;
using MAPISharp;

namespace SyriFen.PIM.OutlookEx
{
	internal class TagCollection
	{
		ArrayList Tags = new ArrayList();

		public TagCollection()
		{
		}

		public void Add( int tag )
		{
			if( MAPITag.IsString( tag ) )
			{
				Tags.Add( MAPITag.ToAnsi( tag ) );
				Tags.Add( MAPITag.ToUnicode( tag ) );
			}
			else
				Tags.Add( tag );
		}

		public int[] ToArray()
		{
			return (int[])Tags.ToArray( typeof(int) );
		}
	}
}
