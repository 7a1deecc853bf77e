/*
 * Advances the fill amount of the Image on the same object from 0 to 1 over duration seconds. With
 * bLoop it starts again from 0; without it, it hides itself and calls onFinishCB. With
 * bControlBySelf set, Update leaves all progress to setPercent calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyLoadingAnimation : MonoBehaviour
{
	public delegate void OnFinishDelegate();
	
	public bool bControlBySelf;
	public bool bLoop;
	public float duration = 1f;

	float percent;
	public OnFinishDelegate onFinishCB;

	void Start()
	{
		percent = 0f;
	}
	
	void Update ()
	{
		if( !bControlBySelf )
		{
			var val = Time.deltaTime / duration;
			percent += val;
			
			if( percent > 1f )
			{
				if( bLoop )
				{
					percent = 0f;
				}
				else
				{
					percent = 1f;
					// finished deactivates the object, so Update stops and the callback fires
					// once, until show resets the progress.
					finished();
				}
			}

			setPercent( percent );
		}
	}

	public void setPercent( float val )
	{
		percent = val;
		
		Image img = GetComponent<Image>();
		img.fillAmount = val;
	}

	public void show()
	{
		percent = 0f;
		
		Image img = GetComponent<Image>();
		img.fillAmount = percent;
		
		gameObject.SetActive( true );
	}

	public void hide()
	{
		gameObject.SetActive( false );
	}

	public bool isVisible()
	{
		return gameObject.activeInHierarchy;
	}
	
	void finished()
	{
		hide();
		
		if( onFinishCB != null )
		{
			onFinishCB();
		}
	}


}
