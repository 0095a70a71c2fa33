/*
 * Plain holder for a string-keyed Sprite cache, two IconMeta lists and two URL strings.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Crosspromo{
	public class Storage
	{
		public Dictionary<string, Sprite> sprites;
		public List<IconMeta> parsed_icons;
		public List<IconMeta> parsed_baners;
		public string baners_url;
		public string icons_url;

		/// <summary>
		/// Only the sprite dictionary is created; lists and URLs stay null until assigned.
		/// </summary>
		public Storage (){
			sprites = new Dictionary<string, Sprite>();
		}
	}
}
