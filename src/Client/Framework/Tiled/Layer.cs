/*
 * Holds one layer of a Tiled map, with its tile ids stored row by row in data.
 */
using System;
using System.Collections.Generic;

namespace Client.Framework.Tiled
{
	public class Layer
	{
		public Layer ()
		{
		}

		public string name {get;set;}
		public int width {get; set;}
		public int height {get; set;}
		public string type {get;set;}
		public bool visible {get;set;}
		public float opacity {get;set;}
		public int x {get;set;}
		public int y {get;set;}

		public List<int> data {get;set;}
		public Property properties {get;set;}



		public int GetSerialtileId(int x, int y){
			
			// Coordinates outside width or height give -1 instead of reading the list.
			if ((x < 0 || this.width <= x) || ((y < 0 || this.height <= y))) return -1;
			
			// The index is row-major: with width 10, x=3 and y=2 read data[23].
			return this.data[x + y * this.width];
		}

		public override string ToString()
		{
			return string.Format("[Layer: name={0}, width={1}, height={2}, type={3}, visible={4}, opacity={5}, x={6}, y={7}, data.length={8}, properties={9}]", name, width, height, type, visible, opacity, x, y, data != null ? data.Count : 0, properties);
		}
	}
}
