using System;
using UnityEngine;

namespace GameLoader
{
    /// <summary>
    /// The game's log, written through the engine's Debug.
    /// </summary>
    public class GameLog
    {
        public static GameLog instance = new GameLog();

        public void Info(string message)
        {
            Debug.Log(message);
        }

        public void Error(string message)
        {
            Debug.LogError(message);
        }

        public void Except(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
