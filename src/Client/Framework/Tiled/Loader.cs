/*
 * Reads a Tiled JSON map stored as a TextAsset under Resources and fills the map size, tile size,
 * map properties and one Layer per JSON layer. Load returns false without changing any fields when
 * the asset is missing. _ReadProperty turns a "properties" object into a Property of string values
 * and returns an empty one when the key is absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Core;
using LitJson;

namespace Client.Framework.Tiled
{
	/// <summary>
	/// Tiled の JSON マップ (Resources の TextAsset) を Layer と Property に読む
	/// </summary>
	public class Loader : SystemBehaviour
	{
		public Loader ()
		{
		}

		public int width {get; private set;}
		public int height {get; private set;}
		public int tileWidth {get; private set;}
		public int tileHeight {get; private set;}
		public List<Layer> layers {get; private set;}
		public Property properties {get; private set;}

		/// <summary>
		/// path (例 "Stages/stage1") を読む。無ければ false
		/// </summary>
		public bool Load(string path)
		{
			var asset = Resources.Load<TextAsset>(path);
			if (asset == null)
			{
				Debug.Log("Tiled map not found: " + path);
				return false;
			}

			// Fields are cast straight from the JSON, so a missing key or a value of a different
			// type throws rather than returning false.
			var json = JsonMapper.ToObject(asset.text);
			this.width = (int)json["width"];
			this.height = (int)json["height"];
			this.tileWidth = (int)json["tilewidth"];
			this.tileHeight = (int)json["tileheight"];
			this.properties = _ReadProperty(json);

			this.layers = new List<Layer>();
			foreach (JsonData item in json["layers"])
			{
				var layer = new Layer();
				layer.name = (string)item["name"];
				layer.type = (string)item["type"];
				layer.width = (int)item["width"];
				layer.height = (int)item["height"];
				layer.x = (int)item["x"];
				layer.y = (int)item["y"];
				layer.visible = (bool)item["visible"];
				// Going through ToString lets both a whole-number opacity such as 1 and a
				// fractional one such as 0.5 parse as a float.
				layer.opacity = float.Parse(item["opacity"].ToString());
				layer.data = new List<int>();
				// Tile ids are added in file order, which is the row-major order
				// Layer.GetSerialtileId relies on.
				foreach (JsonData id in item["data"])
				{
					layer.data.Add((int)id);
				}
				layer.properties = _ReadProperty(item);
				this.layers.Add(layer);
			}
			return true;
		}

		// "properties": { "key": "value" } (Tiled 1.1 までの書き方)
		private Property _ReadProperty(JsonData json)
		{
			var property = new Property();
			if (!json.ContainsKey("properties"))
			{
				return property;
			}
			// Every value is stored as its ToString form, so a number or bool in the JSON becomes
			// text that Property's getters parse.
			foreach (DictionaryEntry pair in (IDictionary)json["properties"])
			{
				property[(string)pair.Key] = pair.Value.ToString();
			}
			return property;
		}
	}
}
