/*
 * The three states a run can be in.
 */
using UnityEngine;

public enum GameState { Playing, GameOver, GameClear }
