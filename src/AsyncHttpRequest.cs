/*
 * Builds descriptions of HTTP GET or POST requests from key/value fields. Fields keeps an ordered
 * list of pairs. serializeFields percent-encodes them into "key=value" text. makeRequest puts that
 * text in the URL's query string for GET, or in the body for POST, and stores the callback. The
 * request object only holds method, url, body, callback and result values; nothing here sends it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


class RequestExtra
{
	public int retries { get; set; }
	public object userData { get; set; }
}

public class Fields : IEnumerable<KeyValuePair<string, string>> 
{
	/// <summary>
	/// Maps each FieldsType to the key written on the wire by Add(FieldsType, ...); a FieldsType
	/// with no entry here would make that Add throw KeyNotFoundException.
	/// </summary>
	private Dictionary<FieldsType, string> fieldsName = new Dictionary<FieldsType, string>(){
		{FieldsType.Signature,"sig"},
		{FieldsType.Receipt,"receipt_data"},
		{FieldsType.Transaction,"transaction"},
		{FieldsType.Purchase,"purchase"},
		{FieldsType.AndroidSignature,"purchase_sig"},
		{FieldsType.Auth,"AUTH"},
	};
	public enum FieldsType {
		Signature,
		Receipt,
		Transaction,
		Purchase,
		AndroidSignature,
		Auth,
	}
	
	/// <summary>
	/// Keeps insertion order and allows duplicate keys, so adding the same key twice gives two
	/// pairs in the serialized output.
	/// </summary>
	List<KeyValuePair<string, string>> fields_ = new List<KeyValuePair<string, string>>();
	public Fields()
	{
	}
	public Fields(IEnumerable<KeyValuePair<string, string>> fields)
	{
		// Copies the given pairs into a new list, so later changes to the source sequence do not
		// show up here.
		fields_ = new List<KeyValuePair<string, string>>(fields);
	}
	
	public void Add(string key, string value) {
		fields_.Add(new KeyValuePair<string, string>(key, value));
	}
	
	public void Add(FieldsType key, string value) {
		fields_.Add(new KeyValuePair<string, string>(fieldsName[key], value));
	}

	public KeyValuePair<string, string>[] ToArray() {
		var a = new KeyValuePair<string, string>[fields_.Count];
		for (int i = 0; i < fields_.Count; ++i) {
			a[i] = fields_[i];
		}
		return a;
	}
	
	public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
		return fields_.GetEnumerator ();
	}

	#region IEnumerable implementation

	IEnumerator IEnumerable.GetEnumerator ()
	{
		return fields_.GetEnumerator ();
	}

	#endregion
}

public class AsyncHttpRequest
{
	private const int DEFAULT_RESPONSE_TIMEOUT = 10;

	public enum Method
	{
		GET,
		POST,
	}

	public AsyncHttpRequest(Method method, string url) {
		this.method = method;
		this.url = url;
	}

	public Method method { get; set; }
	public string url { get; set; }
	public string body { get; set; }
	public object extra { get; set; }

	public int resultStatusCode { get; set; }
	public string resultBody { get; set; }

	public System.Action<AsyncHttpRequest, int, string> callback { get; set; }

	/// <summary>
	/// Escapes every key and value with Uri.EscapeDataString, treating null as empty, then joins
	/// them with the separator: pairs (a, "x y") and (b, null) give "a=x%20y&amp;b=". An empty
	/// Fields gives an empty string.
	/// </summary>
	public static string serializeFields(Fields fields, string separator = "&") {
		var array = fields.ToArray ();
		var strings = new string[array.Length];
		int i = 0;
		foreach (var item in array) {
			strings [i++] = Uri.EscapeDataString (item.Key ?? string.Empty) + "=" +
				Uri.EscapeDataString (item.Value ?? string.Empty);
		}
		return string.Join (separator, strings);
	}

	public static AsyncHttpRequest makeRequest(string url, Fields fields, bool isGetMethod, System.Action<AsyncHttpRequest, int, string> callback = null)
	{
		var postMethodName = fields == null ? string.Empty : serializeFields(fields);
		var method = (isGetMethod ? AsyncHttpRequest.Method.GET : AsyncHttpRequest.Method.POST);
		// With null or empty fields the URL is left as given, so no lone "?" is appended.
		if (isGetMethod && !string.IsNullOrEmpty(postMethodName)) {
			url = url + "?" + postMethodName;
		}
		var request = new AsyncHttpRequest(method, url);
		// For POST the body is the same encoded text, or an empty string when fields is null.
		if (!isGetMethod) {
			request.body = postMethodName;
		}
		request.callback = callback;
		return request;
	}
}
