/*
 * Actor actions with fixed integer values, used as action-reaction mapping keys.
 */
using System;

namespace NGameBase.Actors
{
    public enum Action
    {
        Jump = 0,
        Flatten = 1,
        Shake = 2,
        Shaken = 3,
        Eat = 4,
        Eaten = 5
    }
}
