using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Types a text one character at a time into the TextMesh or UI Text of its object, then calls
/// onFinishCB. On a TextMesh the text is first wrapped to maxWidth (AutoWrapTextMesh), and while
/// typing, the top lines are dropped once the text grows taller than maxHeight.
/// </summary>
public class TextTyper : MonoBehaviour {
	public const float DEFAULT_SECONDS_PER_CHAR = 0.05f;
	/// <summary>
	/// With bSpeedUp a long text is typed faster so that it ends within this time, e.g. 80
	/// characters at 0.043 s (3.4 s) are typed at 0.025 s; the speech bubble closes after 2.5 s.
	/// </summary>
	public const float SPEED_UP_MAX_DURATION = 2.0f;

	public bool bSpeedUp;
	public bool bSeperatedByChar;
	public float maxWidth;
	public float maxHeight;
	public Utils.MyCallback onFinishCB;

	private TextMesh textMesh;
	private Text uiText;
	private string fullText = string.Empty;
	private bool bTyping;
	private IEnumerator typingRoutine;

	private void findLabel() {
		if (textMesh == null && uiText == null) {
			// A TextMesh is taken only if the object already has one; otherwise it is a UI label.
			TextMesh[] meshes = gameObject.GetComponents<TextMesh>();
			if (meshes.Length > 0) {
				textMesh = meshes[0];
			}
			else {
				uiText = GetComponent<Text>();
			}
		}
	}

	public void begin(string text, float secondsPerChar = DEFAULT_SECONDS_PER_CHAR) {
		stop();
		findLabel();

		fullText = (text != null) ? text : string.Empty;
		if (textMesh != null && maxWidth > 0) {
			AutoWrapTextMesh wrapper = GetComponent<AutoWrapTextMesh>();
			if (wrapper == null) {
				wrapper = gameObject.AddComponent<AutoWrapTextMesh>();
			}
			wrapper.bSeperatedByChar = bSeperatedByChar;
			fullText = wrapper.FitToWidth(fullText, maxWidth);
		}

		if (bSpeedUp && fullText.Length * secondsPerChar > SPEED_UP_MAX_DURATION) {
			secondsPerChar = SPEED_UP_MAX_DURATION / fullText.Length;
		}

		setText(string.Empty);
		bTyping = true;
		typingRoutine = typing(secondsPerChar);
		StartCoroutine(typingRoutine);
	}

	IEnumerator typing(float secondsPerChar) {
		for (int i = 1; i <= fullText.Length; i++) {
			yield return new WaitForSeconds(secondsPerChar);
			setText(fullText.Substring(0, i));
		}
		finish();
	}

	/// <summary>
	/// Shows the whole text at once; if it was still typing, this counts as its end.
	/// </summary>
	public void displayFull() {
		findLabel();
		if (bTyping) {
			if (typingRoutine != null) {
				StopCoroutine(typingRoutine);
			}
			setText(fullText);
			finish();
		}
	}

	/// <summary>
	/// Stops typing where it is, without calling onFinishCB.
	/// </summary>
	public void stop() {
		if (typingRoutine != null) {
			StopCoroutine(typingRoutine);
			typingRoutine = null;
		}
		bTyping = false;
	}

	private void finish() {
		typingRoutine = null;
		bTyping = false;
		if (onFinishCB != null) {
			onFinishCB();
		}
	}

	private void setText(string text) {
		if (textMesh != null) {
			textMesh.text = text;
			// The oldest line goes first while the text is taller than the bubble.
			Renderer r = GetComponent<Renderer>();
			while (maxHeight > 0 && r != null && r.bounds.size.y > maxHeight && textMesh.text.Contains("\n")) {
				textMesh.text = textMesh.text.Substring(textMesh.text.IndexOf('\n') + 1);
			}
		}
		else if (uiText != null) {
			uiText.text = text;
		}
	}
}
