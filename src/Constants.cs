/*
 * Declares the dialog and movement kinds, plus the callback interfaces that components implement
 * to receive input, talk, wind, actor-movement, update, credits, game-state, menu and undo
 * notifications. Each interface only defines the contract; callers and implementers live
 * elsewhere.
 */
using UnityEngine;

public enum DialogType {EXIT, PERFORMANCE_WARNING}

public enum MoveType {WALK, FLY, JUMP}

#region Listener-Interfaces
public interface ITalker {
	void talkTo(Actor targetActor);
	
	void talkFinished();
	
	GameObject getGameObject();
}

public interface InputListener {
	void touchBegin(GameObject touchedObject, Vector3 pos);
	
	/// <summary>
	/// called when mouse moves or touch with one fingerdrag
	/// </summary>
	/// <param name="posDelta"></param>
	void touchMove(Vector3 posDelta);
	
	/// <summary>
	/// called when two fingers are moving in oposite directions
	/// </summary>
	/// <param name="posDelta"></param>
	void multiTouchPinch(Vector3 posDelta);
	
	/// <summary>
	/// Pager ignores all three arguments here: while no page animation runs, it snaps to the
	/// nearest page based on how far it has been dragged from its resting position.
	/// </summary>
	void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos);
	
	void touchClick(GameObject touchedObject, Vector3 pos);
	
	/// <summary>
	/// Pager ignores velocity and uses only pos1.x minus pos2.x, times five, to choose the next or
	/// previous page once it passes a quarter page height.
	/// </summary>
	void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity);
	
	void touchGUIButton(GUIButton guiButton);
	
	void onBackPressed();
}

public interface IWindListener {
	void addActor(Actor actor);
	
	void removeActor(Actor actor);
}

public interface IActorMovementListener {
	void onMovingFinished(Actor actor, Vector3 newPosition);
	
	void onFinishedTileMove(Actor actor, Vector3 newPosition);
}

public interface IUpdateListener	{
	void onUpdate();
}

public interface CreditsListener {
	void OnCreditsFinished();
}

public interface GameStateListener {
	void OnGameStateChanged(GameManager.GameState gameState);
	
	void OnLevelStateChanged(GameManager.LevelState levelState);
}

public interface MenuListener {
	void OnMenuPause();
	
	void OnMenuResume(bool isMenuSwitch);
}

public interface MenuChangedListener {
	void OnMenuChanged(MenuManager.Menu menu);
}

public interface IStateObject {
	void registerAsUndoListener();
	
	void stateChanged();
	
	void addState(int newStateNr);
	
	void undo(int stepCount);
	
	void undoFinished();
	
	bool IsStill();
}
#endregion
