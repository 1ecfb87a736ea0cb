/*
 * Checks Config loading from Tests/Config.xml and its typed reads: scalars, vectors, colours,
 * arrays, lists, dictionaries and dotted section paths. Broken or untyped entries fall back to the
 * given default, and Load returns false for a missing file. It shares the game's statics, so it
 * runs in their collection.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Xunit;

namespace Tests
{
	[Collection("Game statics")]
	public class ConfigTests
	{
		[Fact]
		public void ParsesEntriesArraysListsDictsAndSections()
		{
			Assert.True(Config.instance.Load("Tests/Config.xml"));

			Assert.Equal(3, Config.instance.GetValue<int>("Count"));
			Assert.Equal(2.5f, Config.instance.GetValue<float>("Speed"));
			Assert.True(Config.instance.GetValue<bool>("Enabled"));
			// An empty Title reads as an empty string, not as the null default.
			Assert.Equal(string.Empty, Config.instance.GetValue<string>("Title", null));
			Assert.Equal(-0.1f, Config.instance.GetValue<Vector2>("Offset").y);
			Assert.Equal(0.2f, Config.instance.GetValue<Color>("Colour").b, 3);
			Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(-1, 0, 0.5f) }, Config.instance.GetArray<Vector3>("Points"));
			Assert.Equal(new List<string> { "Property", "Command" }, Config.instance.GetList<string>("Panels"));
			Assert.Equal(2.0f, Config.instance.GetDictionary<float>("Weights")["heavy"]);
			Assert.Equal(7, Config.instance.GetValue<int>("Pet.Count"));
			Assert.Equal(4.0f, Config.instance.GetValue<float>("Pet.Motion.Speed"));
		}

		[Fact]
		public void SkipsBadValuesAndKeepsTheRest()
		{
			Assert.True(Config.instance.Load("Tests/Config.xml"));

			// A broken or untyped entry returns the default; a scalar asked for as an array gives
			// null, and good entries still read.
			Assert.Equal(-1, Config.instance.GetValue<int>("Broken", -1));
			Assert.Equal(-1, Config.instance.GetValue<int>("Untyped", -1));
			Assert.Null(Config.instance.GetArray<float>("Pet.Motion.Speed"));
			Assert.Equal(3, Config.instance.GetValue<int>("Count"));
			Assert.False(Config.instance.Load("Tests/Missing.xml"));
		}

		[Fact]
		public void ChildColoursAreReadAsAttributeColoursAre()
		{
			XmlDocument doc = new XmlDocument();
			// The attribute and the child text hold the same colour; Tint has four parts, so its
			// 51 gives 0.2 blue and its 255 gives alpha 1.0.
			doc.LoadXml("<Item colour=\"255,0,51\"><Colour>255,0,51</Colour><Tint>0,0,51,255</Tint></Item>");
			Assert.Equal(XMLHelper.GetAttributeColor(doc.DocumentElement, "colour").r, XMLHelper.GetChildColor(doc.DocumentElement, "Colour").r);
			Assert.Equal(0.2f, XMLHelper.GetChildColor(doc.DocumentElement, "Tint").b, 3);
			Assert.Equal(1.0f, XMLHelper.GetChildColor(doc.DocumentElement, "Tint").a);
		}
	}
}
