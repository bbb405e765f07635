/*
 * Serializes a request object to JSON with Unity's JsonUtility, logs it, and POSTs it as UTF-8
 * bytes to an address from AppData.ServerURL. The two overloads differ only in whether a server
 * argument goes into that address.
 */
using UnityEngine;
using System.Text;
using System;


public class BaseController {

	public delegate void OnObjectResponseHandler(object response);
	public delegate void OnProtocolResponseHandler(BaseProtocol response);
	
	
	//Send to default Server
	protected static void Send(string url, BaseProtocol param, Action<HTTP.Request> callback){
		var jsonString = JsonUtility.ToJson(param);
		Debug.Log(jsonString);

		// The callback receives the HTTP.Request object itself, not just its response.
		var request = new HTTP.Request ("POST", AppData.ServerURL(url), Encoding.UTF8.GetBytes(jsonString));
		request.Send (callback);
	}

	protected static void Send(string server, string url, BaseProtocol param, Action<HTTP.Request> callback){
		var jsonString = JsonUtility.ToJson(param);
		Debug.Log(jsonString);
		
		// Passes both server and url to the two-argument ServerURL overload.
		var request = new HTTP.Request ("POST", AppData.ServerURL(server, url), System.Text.Encoding.UTF8.GetBytes(jsonString));
		request.Send (callback);
	}


}
