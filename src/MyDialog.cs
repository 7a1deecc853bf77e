/*
 * Shows and hides a popup panel by scaling its transform, either at once or with a DOTween slide
 * (Y scale only) or zoom (X and Y scale). show and hide start the motion, set bAnimating and fire
 * the will-callbacks. The tween's completion lands in didShow or didHide, which fire the
 * did-callbacks and clear bAnimating, so any show or hide issued meanwhile is refused. While
 * active, the dialog checks displayPanel's scroll position every 21 frames and toggles iconMore
 * when more content lies below.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MyDialog : MonoBehaviour
{
	public delegate void WillShowDelagte( MyDialog dlg );
	public delegate void WillHideDelagte( MyDialog dlg );
	public delegate void DidShowDelagte( MyDialog dlg );
	public delegate void DidHideDelagte( MyDialog dlg );

	public const float ANIM_DURATION_SLIDE = 0.3f;
	public const float ANIM_DURATION_ZOOM = 0.15f;

	public enum AnimationMode
	{
		Unknow,
		Immediately,
		Slide,
		Zoom,
	}

	public MyScene scene;
	public GameObject icon, lblTitle, content;
	public GameObject btnClose;
	public GameObject iconMore;
	public GameObject displayPanel;
	public GameObject templateBlock;

	public WillShowDelagte willShowCB;
	public WillHideDelagte willHideCB;
	public DidShowDelagte didShowCB;
	public DidHideDelagte didHideCB;

	/// <summary>
	/// Counts frames from 0 to 20; Update runs the more-icon check when it is 0, so the check runs
	/// once every 21 frames.
	/// </summary>
	protected int updateFrameCount = 0;

	AnimationMode animMode = AnimationMode.Immediately;
	bool bAnimating;
	bool bDisableGUI;

	Tween tween;
	Tween tween2;
	Vector2 orgMoreIconPos = Vector2.zero;

	protected virtual void Awake()
	{
		// A collapsed Y scale is the hidden state that isVisible, slideDown and hide(Immediately)
		// all rely on.
		transform.localScale = new Vector2( 1f, 0f );

		if( gameObject.GetComponent<Shadow>() == null )
		{
			Shadow sd = gameObject.AddComponent<Shadow>();
			sd.effectDistance = new Vector2( 10f, -10f );
		}
		if( iconMore != null )
		{
			orgMoreIconPos = iconMore.transform.localPosition;
			iconMore.SetActive( false );
		}
	}

	protected virtual void Start()
	{
		initText();
	}

	protected virtual void Update()
	{
		if( isActiveAndEnabled )
		{
			if( updateFrameCount == 0 )
			{
				shouldShowMoreIcon();
			}
			updateFrameCount++;
			if( updateFrameCount > 20 )
			{
				updateFrameCount = 0;
			}
		}
	}

	void shouldShowMoreIcon()
	{
		if( displayPanel != null && iconMore != null )
		{
			Vector3 panelPos = displayPanel.transform.localPosition;
			float contentSizeY = Utils.getBoundarySize(displayPanel).y;
			float panelSizeY = Utils.getBoundarySize(displayPanel.transform.parent).y;

			// True when the panel is scrolled to within 10 units of its content's bottom: content
			// 500, viewport 300 and panel y 195 give 495 >= 490, so the icon hides; panel y 100
			// gives 400, so it shows.
			if( panelPos.y + panelSizeY >= contentSizeY - 10f )
			{
				hideMoreIcon();
			}
			else
			{
				showMoreIcon();
			}
		}
	}

	protected virtual void initText()
	{

	}

	public bool isVisible()
	{
		// Needs an active object and a positive X and Y scale, so a dialog counts as visible as
		// soon as its Y scale leaves 0.
		Vector3 oldScale = gameObject.transform.localScale;
		return ( gameObject.activeInHierarchy && oldScale.x > 0f && oldScale.y > 0f );
	}

	public virtual bool show( AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true )
	{
		return show( new Vector2(1f,1f), mode, bPlaySoundEffect );
	}

	public virtual bool show( Vector2 fullScale, AnimationMode mode = AnimationMode.Slide, bool bPlaySoundEffect = true )
	{
		// Refused while a show or hide tween is running; callers can call completeAnimation first
		// to finish that tween.
		if( bAnimating )
		{
			Utils.log("dialog is animating!");
			return false;
		}
		
		// Activated before the tween so the scaling can be seen; AnimationMode.Unknow matches no
		// case, leaving the dialog active at its current scale with no callbacks.
		gameObject.SetActive( true );
		animMode = mode;

		switch( mode )
		{
		// Immediately skips willShowCB and goes straight to didShow.
		case AnimationMode.Immediately:
			transform.localScale = fullScale;
			didShow();
			break;
		case AnimationMode.Slide:
			slideDown( fullScale );
			break;
		case AnimationMode.Zoom:
			zoomIn( fullScale );
			break;
		}

		if( bPlaySoundEffect )
		{
			SoundManager.play( "dialog_show" );
		}

		shouldShowMoreIcon();

		return true;
	}

	public virtual bool hide( AnimationMode mode = AnimationMode.Unknow, bool bPlaySoundEffect = true )
	{
		if( bAnimating )
		{
			Utils.log("dialog is animating!");
			return false;
		}

		// Unknow reverses the dialog with the mode it was shown with, e.g. a zoomed-in dialog
		// zooms out.
		if( mode == AnimationMode.Unknow )
		{
			mode = animMode;
		}
		
		switch( mode)
		{
		case AnimationMode.Immediately:
			transform.localScale = new Vector2( 1f, 0f );
			didHide();
			break;
		case AnimationMode.Slide:
			slideUp();
			break;
		case AnimationMode.Zoom:
			zoomOut();
			break;
		}

		if( bPlaySoundEffect )
		{
			SoundManager.play( "dialog_hide" );
		}
		
		return true;
	}

	public virtual void doClose()
	{
		// While disableGUI has locked the dialog, the close is refused with a growl message and an
		// error sound.
		if( isAbleToClickButton() )
		{
			hide( AnimationMode.Unknow );
		}
		else
		{
			scene.growl("S_GROWL_DISABLE_UI_TEMPORARILY");
			SoundManager.play( "error" );
		}
	}

	protected void disableCloseButton()
	{
		if( btnClose != null )
		{
			Utils.disableButton( btnClose );
			Utils.setOpacity( btnClose, ANIM_DURATION_SLIDE );
		}
		else
		{
			Utils.logWarning("cannot find close button game object!");
		}
	}

	protected void enableCloseButton()
	{
		if( btnClose != null )
		{
			Utils.enableButton( btnClose );
			Utils.setOpacity( btnClose, 1f );
		}
		else
		{
			Utils.logWarning("cannot find close button game object!");
		}
	}

	protected virtual void adjustContentHeight()
	{
		
	}

	protected void zoomIn( Vector2 fullScale )
	{
		if( bAnimating == false )
		{
			bAnimating = true;

			if( willShowCB != null )
			{
				willShowCB( this );
			}
			// Both axes run for the same 0.15 seconds, but only the Y tween reports completion, so
			// didShow runs once.
			tween = transform.DOScaleX( fullScale.x, ANIM_DURATION_ZOOM );
			tween2 = transform.DOScaleY( fullScale.y, ANIM_DURATION_ZOOM ).OnComplete( didShow );
		}
	}
	
	protected void zoomOut()
	{
		if( bAnimating == false )
		{
			bAnimating = true;

			if( willHideCB != null )
			{
				willHideCB( this );
			}
			tween = transform.DOScaleX( 0f, ANIM_DURATION_ZOOM );
			tween2 = transform.DOScaleY( 0f, ANIM_DURATION_ZOOM ).OnComplete( didHide );
		}
	}

	protected void slideDown( Vector2 fullScale )
	{
		if( bAnimating == false )
		{
			bAnimating = true;
			
			if( willShowCB != null )
			{
				willShowCB( this );
			}
			// X jumps to full size while only Y is animated, so the panel unfolds vertically from
			// its collapsed height.
			transform.localScale = new Vector3( fullScale.x, transform.localScale.y, transform.localScale.z );
			tween = transform.DOScaleY( fullScale.y, ANIM_DURATION_SLIDE ).OnComplete( didShow );
		}
	}
	
	protected void slideUp()
	{
		if( bAnimating == false )
		{
			bAnimating = true;

			if( willHideCB != null )
			{
				willHideCB( this );
			}
			tween = transform.DOScaleY( 0f, ANIM_DURATION_SLIDE ).OnComplete( didHide );
		}
	}

	public void completeAnimation()
	{
		// Forcing both tweens to their end fires their OnComplete handlers, so didShow or didHide
		// runs and bAnimating is cleared before the next show or hide.
		if( tween != null && tween.IsActive() )
		{
			tween.Complete();
		}
		if( tween2 != null && tween2.IsActive() )
		{
			tween2.Complete();
		}
	}

	protected virtual void didShow()
	{
		if( didShowCB != null )
		{
			didShowCB( this );
		}
		// Cleared after the callback, so a show or hide issued from didShowCB during an animated
		// show is refused.
		bAnimating = false;
	}
	
	protected virtual void didHide()
	{
		// The object is deactivated before didHideCB runs, so the callback sees an inactive
		// dialog.
		gameObject.SetActive( false );
		hideMoreIcon();
		if( didHideCB != null )
		{
			didHideCB( this );
		}
		bAnimating = false;
	}

	protected void showMoreIcon()
	{
		if( iconMore != null )
		{
			// Only an icon coming back from hidden gets its stored position and a shaker distance
			// of 0.2; an icon that is already visible is left untouched.
			if( iconMore.activeInHierarchy == false )
			{
				iconMore.transform.localPosition = orgMoreIconPos;
				MyShaker shaker = iconMore.GetComponent<MyShaker>();
				if( shaker != null )
				{
					shaker.distance = 0.2f;
				}
			}
			iconMore.SetActive( true );
		}
	}

	protected void hideMoreIcon()
	{
		if( iconMore != null )
		{
			iconMore.SetActive( false );
		}
	}

	public bool isDisplayPanelScrollToBottom( GameObject displayPanel )
	{
		Vector3 panelPos = displayPanel.transform.localPosition;
		float contentSizeY = Utils.getBoundarySize(displayPanel).y;
		float panelSizeY = Utils.getBoundarySize(displayPanel.transform.parent).y;

		Utils.log("display panel local pos: "+ panelPos.ToString() +", parent height: "+ panelSizeY.ToString() );
		
		return ( panelPos.y + panelSizeY >= contentSizeY - 10f );
	}

	public void updateMoreIcon()
	{
	}

	public virtual bool isAbleToClickButton()
	{
		return bDisableGUI == false;
	}

	public void disableGUI()
	{
		bDisableGUI = true;
	}

	public void enableGUI()
	{
		bDisableGUI = false;
	}
	
	public void log( string str )
	{
		Utils.log( str );
	}
	public void logWarning( string str )
	{
		Utils.logWarning( str );
	}
	public void logError( string str )
	{
		Utils.logError( str );
	}
}
