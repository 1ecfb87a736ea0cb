/*
 * Shows recent log lines on a UGUI text panel that floats in front of the main camera. Any code
 * can push strings into a shared static queue. Each Update drains that queue into a newest-first
 * history capped at maxNumberOfLines and rewrites the text. The panel eases toward an empty anchor
 * object parented to the camera, and anchorAt picks that anchor's height. On every scene load the
 * camera is looked up again and a new anchor is made.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quarafen.Internal
{
	/// <summary>
	/// A simple Debug console to log to UGUI output.
	/// </summary>
	public class DebugUi : MasterSingleton<DebugUi>
	{
		#region Static Log Variables
		/// <summary>
		/// Adds the message to next frames log output queue.
		/// </summary>
		/// <param name="s">string representing the log message</param>
		public static void AddMessageToQueue(string s)
		{
			// Static, so messages can be queued from anywhere without a reference to the panel;
			// they appear on the next Update.
			_messageQueue.Add(s);
		}

		private static List<string> _messageQueue = new List<string>();
		#endregion
		private const float LINE_HEIGHT = 32;
		private const float Z_DEPTH = 5;

		/// <summary>
		/// Position of the debug UI in the world.
		/// </summary>
		public DebugUIAnchor anchorAt;

		/// <summary>
		/// Size of the console (in number of lines).
		/// </summary>
		public int maxNumberOfLines = 5;

		/// <summary>
		/// The most recent logged messages, newest first.
		/// </summary>
		private List<string> _messageHistory = new List<string>();

		private Camera _camera;
		private RectTransform _rectTransform;
		private UnityEngine.UI.Text _textField;
		private DebugUIAnchor _anchorAt;

		private Transform _anchorTransform;

		#region Unity
		protected void Awake()
		{
			InitializeBase();
		}

		protected override void Initialize()
		{
			_rectTransform = GetComponent<RectTransform>();

			// Needs a child named "Text" with a Text component; without it Find returns null and
			// this line throws.
			_textField = transform.Find("Text").GetComponent<UnityEngine.UI.Text>();

			// After each scene load, rebinds to that scene's main camera and creates a fresh
			// anchor under it.
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (Scene, mode) => HandleSceneLoaded();

			InitializeInScene();
		}

		private void InitializeInScene()
		{
			_camera = Camera.main;

			// SetAnchor must run first: it sizes the rect and creates _anchorTransform, which
			// SetPosition reads and moves.
			SetAnchor();
			SetPosition();
		}

		private void HandleSceneLoaded()
		{
			InitializeInScene();
		}

		protected void Update()
		{
			UpdatePosition();
			UpdateText();
		}
		#endregion
		private void UpdatePosition()
		{
			// Covers a deltaTime*5 fraction of the remaining distance each frame, about 8% at 60
			// fps, so the panel trails the camera smoothly.
			transform.position = Vector3.Lerp(transform.position, _anchorTransform.position, Time.deltaTime * 5f);
			// Forward points from the camera through the panel, which turns a world-space UI to
			// face the viewer.
			transform.rotation = Quaternion.LookRotation(transform.position - _camera.transform.position);
		}

		/// <summary>
		/// Updates this frames log output.
		/// </summary>
		private void UpdateText()
		{
			// Repositions the anchor only when anchorAt differs from the value last applied, e.g.
			// after an inspector change.
			if (_anchorAt != anchorAt)
			{
				_anchorAt = anchorAt;
				SetPosition();
			}

			while (_messageQueue.Count > 0)
			{
				// Each queued message is inserted at index 0, so queue [a, b] ends up as history
				// [b, a, ...], newest first.
				_messageHistory.Insert(0, _messageQueue[0]);
				_messageQueue.RemoveAt(0);
			}

			// With 5 lines and 7 entries, cut is 2 and indices 5 and 6, the oldest, are dropped.
			int cut = _messageHistory.Count - maxNumberOfLines;
			if (cut > 0)
			{
				_messageHistory.RemoveRange(maxNumberOfLines, cut);
			}

			string output = string.Empty;
			for (int i = 0; i < _messageHistory.Count; i++)
			{
				output += _messageHistory[i];
				if (i != _messageHistory.Count - 1)
				{
					output += "\n";
				}
			}
			_textField.text = output;
		}

		private void SetAnchor()
		{
			var v = _rectTransform.rect;
			_rectTransform.sizeDelta = new Vector2(v.width, maxNumberOfLines * LINE_HEIGHT);
			_anchorTransform = new GameObject("DebugUI_Anchor").transform;
			_anchorTransform.SetParent(_camera.transform);
		}

		private void SetPosition()
		{
			// Offsets are the rect height times 0.01, so a 160-unit rect (5 lines of 32) sits 1.6
			// units above or below the camera axis, Z_DEPTH ahead.
			var p1 = Vector3.up * _rectTransform.rect.height * .01f;
			var p2 = Vector3.up * -_rectTransform.rect.height * .01f;

			switch (anchorAt)
			{
				case DebugUIAnchor.UpperCenter:
					_anchorTransform.localPosition = new Vector3(0, p1.y, Z_DEPTH);
					break;
				case DebugUIAnchor.MiddleCenter:
					_anchorTransform.localPosition = new Vector3(0, 0, Z_DEPTH);
					break;
				case DebugUIAnchor.BottomCenter:
					_anchorTransform.localPosition = new Vector3(0, p2.y, Z_DEPTH);
					break;
			}
		}
	}
}
