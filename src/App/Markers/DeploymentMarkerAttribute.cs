/*
 * Data-free marker attribute, allowed at most once per class and not inherited by subclasses.
 */
using System;

namespace App.Markers
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class DeploymentMarkerAttribute : Attribute
    {
    }
}
