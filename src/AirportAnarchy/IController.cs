/*
 * Declares a single operation that takes any object with a string label.
 */
using System;
using Microsoft.Xna.Framework;

namespace AirportAnarchy
{
    interface IController
    {
        void Add(Object obj, string label);
    }
}
