/*
 * Shows short text messages on SpriteText displays that fade out after a delay, with each display
 * named and configured in the inspector. Awake checks each display and builds one of two kinds. A
 * pooled display gets hidden SpriteText clones. Any other display gets a message list, with an
 * optional black drop-shadow clone, a clip rectangle or a link to a scroll list. The Message
 * overloads find a display by its ID string: the text-only forms add to its list, redraw it
 * through UpdateDisplay and start FadeMessage, while the position forms activate a free pooled
 * clone and start FadePoolMessage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/* 
 * MESSAGE MANAGER v2.0
 * 
 * Simple Natural Signback Management
 * Using Sprite Text, and EZ GUI
 * 
*/

public class Message {
	/// <summary>
	/// FadeMessage lowers color.a on this same instance each frame and UpdateDisplay reads it, so
	/// the instance must stay in its display's list until removed.
	/// </summary>
	public string text;
	public Color color;
}

public class PoolDisplay {
	/// <summary>
	/// displayObject.active marks a clone as in use; the Message position overloads take the first
	/// inactive one.
	/// </summary>
	public GameObject displayObject;
	public Transform displayTransform;
	public SpriteText display;
}

[System.Serializable]
public class MessageDisplay {
	public string thisDisplay = "New Display";
	public SpriteText messageDisplay;
	[HideInInspector]
	public SpriteText dropShadowDisplay;
	/// <summary>
	/// Up appends new messages so the newest is last; Down inserts them at index 0 so the newest is
	/// first.
	/// </summary>
	public BuildDirection buildDirection;
	public Color defaultColor = Color.white;
	/// <summary>
	/// Seconds a message stays at full alpha; fadeSpeed is the fade's length in seconds, not a
	/// rate.
	/// </summary>
	public float fadeDelay;
	public float fadeSpeed;
	public bool dropShadow = true;
	public Vector3 dropShadowOffset = new Vector3 (1, -1, 2);
	public bool clip;
	public Rect clippingRect = new Rect(0,0,0,0);
	public bool useScrollContainer;
	[HideInInspector]
	public UIListItemContainer scrollContainer;
	[HideInInspector]
	public UIScrollList scrollList;
	public bool pool;
	public int poolSize;
	public List<PoolDisplay> displayPool;
	public List<Message> messages;
}

[AddComponentMenu("EZ GUI/Addons/Message Manager")]
public class MessageManager : MonoBehaviour {
	
	public MessageDisplay[] messageDisplays = new MessageDisplay[1];
	
	private MessageDisplay thisDisplay;
	
	private static MessageManager messageManager;
	
	/// <summary>
	/// Finds the scene's MessageManager on first use and caches it in the static field; with none
	/// present it logs an error, returns null and searches again next call.
	/// </summary>
	public static MessageManager Instance () {
		if (!messageManager) {
			messageManager = FindObjectOfType(typeof(MessageManager)) as MessageManager;
			
			if (!messageManager) {
				Debug.LogError("There needs to be one active MessageManager script on a GameObject in your scene.");
			}
		}
		
		return messageManager;
	}
	
	void Awake () {
		// An invalid display ends Awake with return, so it and every later display in the array
		// stay unbuilt.
		foreach (MessageDisplay d in messageDisplays) {
			if (d.thisDisplay == string.Empty) {
				Debug.LogError("A display has not been assigned a proper 'Name' or 'Display ID'");
				Debug.LogError("CANCELING DISPLAY BUILD");
				return;
			}
			
			if (d.pool) {
				if (d.useScrollContainer) {
					Debug.LogError("Pooling does not support scroll lists");
					Debug.LogError("CANCELING DISPLAY BUILD");
					return;			
				}
				
				if (d.clip) {
					Debug.LogError("Pooling does not support clipping");
					Debug.LogError("CANCELING DISPLAY BUILD");
					return;			
				}
				
				// dropShadow defaults to true, so a pooled display needs it switched off to be
				// built.
				if (d.dropShadow) {
					Debug.LogError("Pooling does not support drop shadows at this time");
					Debug.LogError("CANCELING DISPLAY BUILD");
					return;			
				}
				
				if (d.poolSize <= 0) {
					Debug.LogError("Pooling requires a Pool Size larger than 0");
					Debug.LogError("CANCELING DISPLAY BUILD");
					return;
				}
				
				d.displayPool = new List<PoolDisplay>();				
				GameObject poolParent = new GameObject();
				poolParent.name = "PoolParent" + d.thisDisplay;
								
				for (int i = 0; i < d.poolSize; i ++) {
					
					
					// Clones of the configured SpriteText start inactive, which marks them free
					// for the Message position overloads.
					GameObject displayClone = (GameObject)Instantiate (d.messageDisplay.gameObject, Vector3.zero, Quaternion.identity);
					PoolDisplay poolDisplay = new PoolDisplay();
					poolDisplay.displayObject = displayClone;
					poolDisplay.displayObject.active = false;
					displayClone.transform.parent = poolParent.transform;
					poolDisplay.displayTransform = displayClone.transform;
					poolDisplay.display = displayClone.GetComponent<SpriteText>();
					poolDisplay.display.renderCamera = Camera.main;
					poolDisplay.display.Color = d.defaultColor;					
					d.displayPool.Add(poolDisplay);
				}
				
			}else {
				if (d.useScrollContainer && d.clip) {
					Debug.LogError("You should not select both 'Use Scroll Container' and 'Clip' the same MessageDisplay?");
					Debug.LogError("'Use Scroll Container' is intended for scroll lists, and 'Clip' is intended to be independent.\nUse one or the other!");
					Debug.LogError("CANCELING DISPLAY BUILD");
					return;
				}

				// Created only for non-pooled displays; the text-only Message overloads and
				// ClearMessages work on it.
				d.messages = new List<Message>();
				
				if (d.dropShadow) {
					// The shadow is a copy of the display moved by dropShadowOffset, under the
					// same parent and tinted black; UpdateDisplay writes its text.
					GameObject dropShadowClone = (GameObject)Instantiate(d.messageDisplay.gameObject, d.messageDisplay.transform.position + d.dropShadowOffset, d.messageDisplay.transform.rotation);
					dropShadowClone.transform.parent = d.messageDisplay.transform.parent;
					dropShadowClone.name = d.messageDisplay.name+"-DropShadow";
					d.dropShadowDisplay = dropShadowClone.GetComponent<SpriteText>();
					d.dropShadowDisplay.SetColor(Color.black);
				}else {
					d.dropShadowDisplay = null;
				}
				
				if (d.clip) {
					Rect clippingRect = d.clippingRect;
					Rect3D endResult = new Rect3D(clippingRect);
					endResult.MultFast(d.messageDisplay.transform.localToWorldMatrix);
					d.messageDisplay.ClippingRect = endResult;
					
					if (d.dropShadow) {				
						// Example: clippingRect (0, 0, 100, 50) with the default offset (1, -1, 2)
						// gives the shadow (1, -1, 100, 50) before the transform; z is not used.
						clippingRect.x += d.dropShadowOffset.x;
						clippingRect.y += d.dropShadowOffset.y;
						endResult = new Rect3D(clippingRect);
						endResult.MultFast(d.messageDisplay.transform.localToWorldMatrix);
						d.dropShadowDisplay.ClippingRect = endResult;						
					}
				}
				
				if (d.useScrollContainer) {
					// The display's parent must carry a UIListItemContainer, whose own parent
					// carries the UIScrollList that UpdateDisplay scrolls.
					if (d.messageDisplay.transform.parent.gameObject.GetComponent<UIListItemContainer>() == null) {
						Debug.LogError("This MessageDisplay is not a child of a ScrollList! Use the Text property of a UIListItemContainer as a child of a UIScrollList!");
						Debug.LogError("CANCELING DISPLAY BUILD");
						return;
					}
					
					d.scrollContainer = d.messageDisplay.transform.parent.gameObject.GetComponent<UIListItemContainer>();
					MonoBehaviour parentContainer = d.scrollContainer.transform.parent.gameObject.GetComponent<UIScrollList>();
					d.scrollList = ((UIScrollList)parentContainer);
				}
			}
			
		}
		
		return;
	}
	
	/// <summary>
	/// Editor outline of each clipped display's world-space rectangle, drawn at z = 0 while the
	/// manager is selected.
	/// </summary>
	void OnDrawGizmosSelected () {
		Gizmos.color = new Color(0.2f, 0.75f, 0.3f, 0.50f);
        
		if (messageDisplays!=null ) {
	        foreach (MessageDisplay d in messageDisplays)
			if (d.clip) {
				Rect clippingRect = d.clippingRect;
				Rect3D endResult = new Rect3D(clippingRect);
				endResult.MultFast(d.messageDisplay.transform.localToWorldMatrix);
				Rect gizmosCube = endResult.GetRect();

				Vector3 topLeft = new Vector3(gizmosCube.xMin, gizmosCube.yMax, 0.0f);
				Vector3 bottomLeft = new Vector3(gizmosCube.xMin, gizmosCube.yMin, 0.0f);
				Vector3 topRight = new Vector3(gizmosCube.xMax, gizmosCube.yMax, 0.0f);
				Vector3 bottomRight = new Vector3(gizmosCube.xMax, gizmosCube.yMin, 0.0f);
				
				Gizmos.DrawLine(topLeft, bottomLeft);
				Gizmos.DrawLine(bottomLeft, bottomRight);
				Gizmos.DrawLine(bottomRight, topRight);
				Gizmos.DrawLine(topRight, topLeft);
			}
		}
	}
	
	/// <summary>
	/// Adds a message in the display's default color, redraws and starts its fade; it works on the
	/// messages list, so it needs a non-pooled display.
	/// </summary>
	public void Message (string thisDisplayID, string message) {
		
		Message thisMessage = new Message ();
		
		// The first display whose ID matches is used; later entries with the same ID are never
		// reached.
		for (int i = 0; i < messageDisplays.Length; i ++) {
			if (messageDisplays[i].thisDisplay == thisDisplayID) {
				thisDisplay = messageDisplays[i];
				break;
			}	
		}
		
		thisMessage.text = message;
		thisMessage.color = thisDisplay.defaultColor;

		switch (thisDisplay.buildDirection) {
			// UpdateDisplay joins the list in stored order, so Up shows the newest message last
			// and Down shows it first.
			case BuildDirection.Up: thisDisplay.messages.Add(thisMessage);
				break;
			case BuildDirection.Down: thisDisplay.messages.Insert(0, thisMessage);
				break;
			default: 
				Debug.LogError ("Build Direction is Incorrect!\nBuild Direction needs to be either 'up' or 'down'!");
				break;
		}
		
		UpdateDisplay (thisDisplay);
        StartCoroutine (FadeMessage (thisDisplay, thisMessage));
	}
		
	public void Message (string thisDisplayID, string message, Color color) {

		Message thisMessage = new Message ();
		
		for (int i = 0; i < messageDisplays.Length; i ++) {
			if (messageDisplays[i].thisDisplay == thisDisplayID) {
				thisDisplay = messageDisplays[i];
				break;
			}	
		}
		
		thisMessage.text = message;
		thisMessage.color = color;
		
		switch (thisDisplay.buildDirection) {
			case BuildDirection.Up: thisDisplay.messages.Add(thisMessage);
				break;
			case BuildDirection.Down: thisDisplay.messages.Insert(0, thisMessage);
				break;
			default: 
				Debug.LogError ("Build Direction is Incorrect!\nBuild Direction needs to be either 'up' or 'down'!");
				break;
		}
		
		
        UpdateDisplay (thisDisplay);
        StartCoroutine (FadeMessage (thisDisplay, thisMessage));		
	}
	
	/// <summary>
	/// Shows the text on the first free pooled clone at a world position and fades it; when every
	/// clone is active the message is dropped with a log line.
	/// </summary>
	public void Message (string thisDisplayID, string message, Vector3 thisDisplayPosition) {
			
		PoolDisplay thisDisplayClone = null;
		
		for (int i = 0; i < messageDisplays.Length; i ++) {
			if (messageDisplays[i].thisDisplay == thisDisplayID) {
				thisDisplay = messageDisplays[i];
				break;
			}				
		}
		
		for (int i = 0; i < thisDisplay.poolSize; i ++) {
			if (!(thisDisplay.displayPool[i].displayObject.active)) {
				thisDisplayClone = thisDisplay.displayPool[i];
				break;
			}
		}
		
		if (thisDisplayClone != null) {
			thisDisplayClone.displayObject.active = true;
			thisDisplayClone.displayTransform.position = thisDisplayPosition;
			thisDisplayClone.display.Text = message;
		}else {
			Debug.Log ("Reached RETURN in iterating the pool. All displays active");
			return;
		}
		
		StartCoroutine (FadePoolMessage (thisDisplay, thisDisplayClone));
	}
	
	/// <summary>
	/// The color set here stays on the clone, so a later reuse through the overload without a color
	/// keeps it.
	/// </summary>
	public void Message (string thisDisplayID, string message, Vector3 thisDisplayPosition, Color color) {
		
		PoolDisplay thisDisplayClone = null;
		
		for (int i = 0; i < messageDisplays.Length; i ++) {
			if (messageDisplays[i].thisDisplay == thisDisplayID) {
				thisDisplay = messageDisplays[i];
				break;
			}				
		}
		
		for (int i = 0; i < thisDisplay.poolSize; i ++) {
			if (!(thisDisplay.displayPool[i].displayObject.active)) {
				thisDisplayClone = thisDisplay.displayPool[i];
				break;
			}
		}
		
		if (thisDisplayClone != null) {
			thisDisplayClone.displayObject.active = true;
			thisDisplayClone.displayTransform.position = thisDisplayPosition;
			// The color is kept on the display, and fading rebuilds the string with it as a text
			// prefix with a new alpha.
			thisDisplayClone.display.Text = message;
			thisDisplayClone.display.Color = color;
		}else {
			Debug.Log ("Reached RETURN in iterating the pool. All displays active");
			return;
		}
		
        StartCoroutine (FadePoolMessage (thisDisplay, thisDisplayClone));
	}
	
	/// <summary>
	/// Empties the list and redraws empty text; fades still running later find their message gone,
	/// and Remove then changes nothing.
	/// </summary>
	public void ClearMessages (string thisDisplayID) {
		for (int i = 0; i < messageDisplays.Length; i ++) {
			if (messageDisplays[i].thisDisplay == thisDisplayID) {
				thisDisplay = messageDisplays[i];
				thisDisplay.messages.Clear ();
				break;
			}	
		}
		
		UpdateDisplay (thisDisplay);
	}
	
	/// <summary>
	/// Waits fadeDelay, then each frame sets alpha from 1 toward 0 and redraws; with fadeSpeed 2,
	/// alpha is 1 at 0 s and 0.5 at 1 s, and after 2 s the message is removed.
	/// </summary>
	IEnumerator FadeMessage (MessageDisplay thisDisplay, Message thisMessage) {
        float fadeDelay = thisDisplay.fadeDelay;
        float fadeSpeed = thisDisplay.fadeSpeed;
		
        yield return new WaitForSeconds (fadeDelay);

        float fadeTimer = 0;

        // With fadeSpeed 0 or less the loop never runs and the message is removed right after the
        // delay.
        while (fadeTimer < fadeSpeed) {
			thisMessage.color.a = Mathf.Lerp (0.0f, 1f, (fadeSpeed - fadeTimer) / fadeSpeed);
            fadeTimer += Time.deltaTime;
            UpdateDisplay (thisDisplay);			
            yield return null;
        }
		
		if (thisMessage != null) {
        	DeleteThisMessage (thisDisplay, thisMessage);
		}
	}
	
	/// <summary>
	/// Rebuilds the clone's text each frame with the captured color's string form in front, on the
	/// same alpha curve as FadeMessage, then deactivates the clone so it counts as free again.
	/// </summary>
	IEnumerator FadePoolMessage (MessageDisplay thisDisplay, PoolDisplay myDisplay) {
		float fadeDelay = thisDisplay.fadeDelay;
        float fadeSpeed = thisDisplay.fadeSpeed;
		
		Color currentColor = myDisplay.display.color;
		string currentMessage = myDisplay.display.Text;
		
		yield return new WaitForSeconds (fadeDelay);

        float fadeTimer = 0;

        while (fadeTimer < fadeSpeed) {
			currentColor.a = Mathf.Lerp (0.0f, 1f, (fadeSpeed - fadeTimer) / fadeSpeed);
			myDisplay.display.Text = currentColor + currentMessage;
            fadeTimer += Time.deltaTime;			
            yield return null;        
        }
		
		myDisplay.displayObject.active = false;
    }
	
	void DeleteThisMessage (MessageDisplay thisDisplay, Message thisMessage) {

		if (thisDisplay.messages.Count > 0) {
			thisDisplay.messages.Remove(thisMessage);
		}
		
		UpdateDisplay(thisDisplay);

	}
	
	/// <summary>
	/// Rebuilds the whole text from the list on each call, putting each message's color string
	/// before its text, and writes it to the scroll container or to the display.
	/// </summary>
	void UpdateDisplay (MessageDisplay thisDisplay) {
		
		string formattedMessage = string.Empty;
		string formattedDropShadow = string.Empty;
		
		bool firstMessage = false;
		
		foreach (Message thisMessage in thisDisplay.messages) {
			switch (thisDisplay.buildDirection) {
				// Up puts a newline before every message but the first: messages A and B give
				// colorA + "A" + newline + colorB + "B".
				case BuildDirection.Up: if (!firstMessage) {
											formattedMessage += thisMessage.color + thisMessage.text;
											firstMessage = true;
										} else {
											formattedMessage += "\n" + thisMessage.color + thisMessage.text;
										}
					break;
				// Down ends every message with a newline; the TrimEnd below strips the trailing
				// ones.
				case BuildDirection.Down: formattedMessage += thisMessage.color + thisMessage.text + '\n';
					break;
				default:
					Debug.LogError ("Build Direction is Incorrect!\nBuild Direction needs to be either 'up' or 'down'!\n" + "[UpdateDisplay().formatMessages]");
					break;
			}
		}
		
		firstMessage = false;
		
		formattedMessage = formattedMessage.TrimEnd ('\n');
		
		if (thisDisplay.dropShadow) {
			
			foreach (Message thisMessage in thisDisplay.messages) {
				// The shadow uses black at the message's own alpha, so it fades together with the
				// text.
				float thisColorAlpha = thisMessage.color.a;
				Color blackText = new Color (0, 0, 0, thisColorAlpha);
				
				switch (thisDisplay.buildDirection) {
					case BuildDirection.Up: if (!firstMessage) {
												formattedDropShadow += blackText + thisMessage.text;	
												firstMessage = true;
											}else {
												formattedDropShadow += "\n" + blackText + thisMessage.text;	
											}
						break;
					case BuildDirection.Down: formattedDropShadow += blackText + thisMessage.text + '\n';
						break;
					default: 
						Debug.LogError ("Build Direction is Incorrect!\nBuild Direction needs to be either 'up' or 'down'!\n" + "[UpdateDisplay().formatDropShadow]");
						break;
				}
			}
			
		}
		
		if (thisDisplay.useScrollContainer && thisDisplay.scrollContainer != null) {
			thisDisplay.scrollContainer.Text = formattedMessage;
			
			// Down keeps the newest message first and scrolls to 0.0; Up keeps it last and scrolls
			// to 1.0.
			if (thisDisplay.buildDirection == BuildDirection.Down) {
				thisDisplay.scrollList.ScrollListTo (0.0f);
			}else if (thisDisplay.buildDirection == BuildDirection.Up) {
				thisDisplay.scrollList.ScrollListTo (1.0f);
			}else {
				Debug.LogError ("Build Direction is Incorrect!\nBuild Direction needs to be either 'up' or 'down'!\n" + "[UpdateDisplay().useScrollContainer]");
			}
		}else {
			thisDisplay.messageDisplay.Text = formattedMessage;
		}
		if (thisDisplay.dropShadow) {
			thisDisplay.dropShadowDisplay.Text = formattedDropShadow;
		}		
	}
}
