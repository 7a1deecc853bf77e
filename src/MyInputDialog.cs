/*
 * Extends the dialog with a text field and an okay button. A successful show puts keyboard focus
 * on the field, and doOkay hands the dialog to didOkayCB, which can read the text through
 * getInputtedText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MyInputDialog : MyDialog
{
	public delegate void DidOkayDelagte( MyInputDialog dlg );

	public GameObject btnOkay;
	public InputField inputer;
	public DidOkayDelagte didOkayCB;

	public override bool show( Vector2 fullScale, AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect=true )
	{
		if( base.show( fullScale, mode, bPlaySoundEffect ) )
		{
			EventSystem.current.SetSelectedGameObject( inputer.gameObject );
			return true;
		}
		return false;
	}

	public virtual void doOkay()
	{
		// Does nothing while the GUI is disabled or no callback is set; the dialog is not hidden
		// here.
		if( isAbleToClickButton() && didOkayCB != null )
		{
			didOkayCB( this );
		}
	}

	public string getInputtedText()
	{
		if( inputer != null )
		{
			return inputer.text;
		}
		return null;
	}

	public void clearInputtedText()
	{
		inputer.text = string.Empty;
	}

	public void setPlaceholderText( string text )
	{
		// Transform.Find with a plain name looks only at direct children of the field.
		Transform placeholderTrans = inputer.transform.Find( "Placeholder" );
		GameObject placeholder = placeholderTrans != null ? placeholderTrans.gameObject : null;
		if( placeholder != null )
		{
			Utils.changeText( placeholder, text );
		}
		else
		{
			Utils.logWarning("cannot find placeholder game object.");
		}
	}
}
