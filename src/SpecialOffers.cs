/*
 * Parses the SpecialOffers text asset as a JSON array, one Hashtable per object, numbers as ints
 * and other values as strings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

// The four special offers (DataManager.curOfferIndex 1..4 names offer index-1), read from Resources/SpecialOffers.json.
public class SpecialOffers {
	public static List<Hashtable> readOffers() {
		List<Hashtable> offers = new List<Hashtable> ();
		using (JsonDocument doc = JsonDocument.Parse (Resources.Load<TextAsset> ("SpecialOffers").text)) {
			foreach (JsonElement offer in doc.RootElement.EnumerateArray ()) {
				Hashtable h = new Hashtable ();
				foreach (JsonProperty p in offer.EnumerateObject ()) {
					// GetInt32 throws for a number like 1.5, and GetString throws for true, false,
					// objects or arrays.
					h [p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32 () : p.Value.GetString ();
				}
				offers.Add (h);
			}
		}
		return offers;
	}
}
