/*
 * A reusable modal box with four layouts: text only, OK, yes/no, and restart/resume/quit. Every
 * Show variant first closes a box that is already showing, then sets or hides the text and
 * activates only its own buttons. It also pauses the game, blocks the quit key through GUIRoot and
 * returns a new transaction id. Update polls the buttons and calls whichever callbacks are
 * assigned; HideAll undoes the pause and the key block.
 */
using UnityEngine;

public class SimplePopUp : MonoBehaviour
{
	public delegate void YesClicked();
	public delegate void NoClicked();
	public delegate void RestartClicked();
	public delegate void ResumeClicked();
	public delegate void QuitClicked();

	public GUIText text;
	public HUIButton yes;
	public HUIButton no;
	public HUIButton ok;
	public HUIButton restart;
	public HUIButton resume;
	public HUIButton quit;

	/// <summary>
	/// True between a Show call and HideAll; HideAll resumes the game only when this is set, so
	/// there is one resume for each shown box.
	/// </summary>
	public bool isShowing;
	public bool okAvailable;
	/// <summary>
	/// Raised by each Show; Hide closes the box only for the latest id. Example: Show returns 1, a
	/// later ShowOK returns 2, and Hide(1) then does nothing.
	/// </summary>
	int transactionId;

	/// <summary>
	/// HideAll does not clear these callbacks, so they stay assigned across later Show calls.
	/// </summary>
	public YesClicked yesClicked;
	public NoClicked noClicked;
	public RestartClicked restartClicked;
	public ResumeClicked resumeClicked;
	public QuitClicked quitClicked;

	public int Show(string comment)
	{
		// Reopening goes through HideAll, so the previous box's pause is resumed before this one
		// pauses again.
		if(isShowing)
		{
			HideAll();
		}

		gameObject.SetActive(true);
		isShowing = true;

		// Set Comment
		if(comment.Length>0)
		{
			text.enabled = true;
			text.text = comment;
		}
		else
		{
			// An empty comment hides the text element instead of showing a blank.
			text.enabled = false;
		}

		// Disable all UIs
		yes.gameObject.SetActive(false);
		no.gameObject.SetActive(false);
		ok.gameObject.SetActive(false);
		// With no OK shown, neither a button nor Escape closes this plain box; only Hide or
		// HideAll does.
		okAvailable = false;

		restart.gameObject.SetActive(false);
		resume.gameObject.SetActive(false);
		quit.gameObject.SetActive(false);

		// Pause Game
		if(GameManager.instance)
		{
			GameManager.instance.PauseGame();
		}
		
		// Block Key Input
		if(GUIRoot.instance)
		{
			GUIRoot.instance.quitAvaiable = false;
		}

		return ++transactionId;
	}

	public int ShowOK(string comment)
	{
		if(isShowing)
		{
			HideAll();
		}
		
		gameObject.SetActive(true);
		isShowing = true;
		
		// Set Comment
		if(comment.Length>0)
		{
			text.enabled = true;
			text.text = comment;
		}
		else
		{
			text.enabled = false;
		}
		
		yes.gameObject.SetActive(false);
		no.gameObject.SetActive(false);
		ok.gameObject.SetActive(true);
		
		okAvailable = true;

		restart.gameObject.SetActive(false);
		resume.gameObject.SetActive(false);
		quit.gameObject.SetActive(false);

		// Pause Game
		if(GameManager.instance)
		{
			GameManager.instance.PauseGame();
		}
		
		// Block Key Input
		if(GUIRoot.instance)
		{
			GUIRoot.instance.quitAvaiable = false;
		}

		return ++transactionId;
	}

	public int ShowYesNo(string comment)
	{
		if(isShowing)
		{
			HideAll();
		}
		
		gameObject.SetActive(true);
		isShowing = true;
		
		// Set Comment
		if(comment.Length>0)
		{
			text.enabled = true;
			text.text = comment;
		}
		else
		{
			text.enabled = false;
		}

		Debug.Log("ShowYesNo : "+comment);

		yes.gameObject.SetActive(true);
		no.gameObject.SetActive(true);
		ok.gameObject.SetActive(false);
		
		okAvailable = false;

		restart.gameObject.SetActive(false);
		resume.gameObject.SetActive(false);
		quit.gameObject.SetActive(false);

		// Pause Game
		if(GameManager.instance)
		{
			GameManager.instance.PauseGame();
		}
		
		// Block Key Input
		if(GUIRoot.instance)
		{
			GUIRoot.instance.quitAvaiable = false;
		}

		return ++transactionId;
	}

	public int ShowRestartResumeQuit(string comment)
	{
		if(isShowing)
		{
			HideAll();
		}
		
		gameObject.SetActive(true);
		isShowing = true;
		
		// Set Comment
		if(comment.Length>0)
		{
			text.enabled = true;
			text.text = comment;
		}
		else
		{
			text.enabled = false;
		}

		Debug.Log("ShowYesNo : "+comment);

		yes.gameObject.SetActive(false);
		no.gameObject.SetActive(false);
		ok.gameObject.SetActive(false);
		
		okAvailable = false;

		restart.gameObject.SetActive(true);
		resume.gameObject.SetActive(true);
		quit.gameObject.SetActive(true);

		// Pause Game
		if(GameManager.instance)
		{
			GameManager.instance.PauseGame();
		}
		
		// Block Key Input
		if(GUIRoot.instance)
		{
			GUIRoot.instance.quitAvaiable = false;
		}

		return ++transactionId;
	}

	public void Hide(int id)
	{
		if(transactionId == id)
		{
			HideAll();
		}
	}

	public void HideAll()
	{
		// Deactivating the object also stops Update, so no callback fires while the box is hidden.
		gameObject.SetActive(false);
		
		yes.gameObject.SetActive(false);
		no.gameObject.SetActive(false);
		ok.gameObject.SetActive(false);
		
		okAvailable = false;

		restart.gameObject.SetActive(false);
		resume.gameObject.SetActive(false);
		quit.gameObject.SetActive(false);

		// Resume Game
		if(isShowing && GameManager.instance)
		{
			GameManager.instance.ResumeGame();
		}
		
		isShowing = false;

		if(GUIRoot.instance)
		{
			GUIRoot.instance.quitAvaiable = true;
		}
	}

	void Update()
	{
		if(okAvailable)
		{
			// Escape closes the box only in the OK layout.
			if(ok.IsClicked()||Input.GetKeyDown(KeyCode.Escape))
			{
				HideAll();
			}
		}

		// Each callback fires only when assigned, on the frame its button reports a click.
		if(yesClicked !=null)
		{
			if(yes.IsClicked())
			{
				yesClicked();
			}
		}

		if(noClicked !=null)
		{
			if(no.IsClicked())
			{
				noClicked();
			}
		}

		if(restartClicked !=null)
		{
			if(restart.IsClicked())
			{
				restartClicked();
			}
		}

		if(resumeClicked !=null)
		{
			if(resume.IsClicked())
			{
				resumeClicked();
			}
		}

		if(quitClicked !=null)
		{
			if(quit.IsClicked())
			{
				quitClicked();
			}
		}
	}
}
