/*
 * Pairs a receiver transform with a method name as a serializable value, so a message target can
 * be set in the inspector and fired through one of the SendMessage overloads.
 */
using System;
using UnityEngine;

[Serializable]
public class MessageSender 
{
	public Transform receiver;
	public string text;
	
	
	public void SendMessage()
	{
		// A missing receiver or a null or empty name sends nothing and only logs.
		if(receiver!=null&&text!=string.Empty&&text!=null)
		{
			receiver.SendMessage(text);
		}
		else
		{
			Debug.LogError("Message Sending failed in MessageSender");
		}
	}
	
	public void SendMessage(object value)
	{
		if(receiver!=null&&text!=string.Empty&&text!=null)
		{
			receiver.SendMessage(text,value);
		}
		else
		{
			Debug.Log("Message Sending failed in MessageSender");
		}
	}
	
	
	public void SendMessage(object value,SendMessageOptions options)
	{
		if(receiver!=null&&text!=string.Empty&&text!=null)
		{
			receiver.SendMessage(text,value,options);
		}
		else
		{
			Debug.Log("Message Sending failed in MessageSender");
		}
	}
}
