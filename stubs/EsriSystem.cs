// Stand-in for the ArcObjects esriSystem and ADF assemblies and for stdole (COM, Windows only):
// only the members that the library calls, doing their work in plain .NET.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IPropertySet
    {
        void SetProperty(string Name, object Value);
    }

    /// <summary>Named values, looked up without regard to case.</summary>
    public class PropertySetClass : IPropertySet
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void SetProperty(string Name, object Value) { values[Name.Trim()] = Value; }

        internal object GetProperty(string Name)
        {
            object value;
            if (!values.TryGetValue(Name, out value))
                throw new ArgumentException("No property named " + Name);
            return value;
        }
    }

    public interface IName
    {
        object Open();
    }

    public interface IClone
    {
        IClone Clone();
    }

    public interface UID
    {
        object Value { get; set; }
    }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    public interface ITrackCancel { }

    public enum esriJobStatus
    {
        esriJobNew = 0,
        esriJobSubmitted = 1,
        esriJobWaiting = 2,
        esriJobExecuting = 3,
        esriJobSucceeded = 4,
        esriJobFailed = 5
    }

    public enum esriUnits
    {
        esriUnknownUnits = 0,
        esriMeters = 9
    }
}

namespace ESRI.ArcGIS.ADF
{
    /// <summary>
    /// Releases what it manages when disposed. Nothing here is COM: a released workspace writes
    /// its pending changes to disk, as closing the real connection would.
    /// </summary>
    public class ComReleaser : IDisposable
    {
        private readonly List<object> managed = new List<object>();

        public void ManageLifetime(object o)
        {
            if (o != null)
                managed.Add(o);
        }

        public void Dispose()
        {
            for (int i = managed.Count - 1; i >= 0; i--)
            {
                IDisposable disposable = managed[i] as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            managed.Clear();
        }
    }
}

namespace stdole
{
    public interface IFontDisp
    {
        string Name { get; set; }
        bool Bold { get; set; }
        bool Italic { get; set; }
        bool Underline { get; set; }
        bool Strikethrough { get; set; }
    }

    public class StdFontClass : IFontDisp
    {
        public string Name { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikethrough { get; set; }
    }
}
