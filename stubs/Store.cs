// Stand-in for the maker's colour-library database (ATSIICore.ColorLibrary data source, ATSIICore.Targets
// ITargetDataSource): one in-memory store, for the program's run, of the colour groups (target libraries) with
// their inks and targets. Each target is kept in its .ttl form (TtlTargetSerializer), so every load hands out a
// fresh target equal to the one stored, and changing a loaded target changes nothing in the store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ATSIICore.ColorLibrary;
using ATSIICore.Inks;
using ATSIICore.Targets;
using AlraLio.ColorEnumerations;
using AlraLio.Utility.Application;
using ColorBar;

namespace ATSIICore.Inks
{
    public class Ink
    {
        public string Name { get; set; }
    }

    public class InkDefinition
    {
        public string Name { get; set; }
    }
}

namespace ATSIICore.ColorLibrary
{
    /// <summary>The colour groups (target libraries) with their inks and target colours.</summary>
    public abstract class ColorDataSource
    {
        public abstract int AddColor(string strGroupName, Ink ink);
        public abstract int AddColorGroup(string colorGroupName, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus);
        public abstract void DeleteColor(string strColorGroupName, string strColorName);
        public abstract bool CanDeleteColor(string strColorGroupName, string strColorName);
        public abstract bool CanDeleteColorGroup(string strColorGroupName);
        public abstract void DeleteColorGroup(string strColorGroupName);
        public abstract void DeletePantoneLiveColorGroups();
        public abstract void InvalidatePantoneLiveColorGroups();
        public abstract List<TemplateColorGroup> ListColorGroups();
        public abstract TemplateColorGroup LoadTemplateColorGroup(string colorGroupName);
        public abstract ArrayList ListInkNames(string strColorGroupName);
        public abstract ArrayList ListTargetColorNames(string strColorGroupName, EPatchType ePatchType);
        public abstract Ink LoadInk(string strColorGroupName, string strColorName);
        public abstract InkDefinition LoadInkDefinition(string name);
        public abstract TargetColor LoadTargetColor(string strColorName, string strColorGroupName);
        public abstract TargetColor LoadTargetColor(Guid plGuid);
        public abstract int RenameTargetColor(string strColorGroupName, string strColorName, string strNewColorName);
        public abstract int RenameColorGroup(string strCurrentName, string strNewName);
        public abstract int StoreInkDefinition(InkDefinition inkDefn);
        public abstract bool HasTargetColor(string strColorName, string strColorGroupName);
        public abstract IList<TemplateColorGroup> GetTemplateColorGroups();
        public abstract void UpdateColorGroup(int coGrId, string colorGroupName, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus);
    }

    public class ColorDataSourceFactory
    {
        private readonly ColorDataSource _source;

        protected ColorDataSourceFactory()
        {
        }

        /// <summary>A factory that hands out the given data source whatever the settings asked for.</summary>
        public ColorDataSourceFactory(ColorDataSource source)
        {
            _source = source;
        }

        public virtual ColorDataSource CreateTemplateColorDataSource(EIllumObs illumObs, EDensityStatus densityStatus, EApplicationType applicationType)
        {
            return _source;
        }
    }
}

namespace ATSIICore.Data
{
    /// <summary>The program's factory: every data source it creates is the program's one store.</summary>
    public class ColorDataStoreFactory : ColorDataSourceFactory
    {
        public ColorDataStoreFactory(ColorDataStore store) : base(store)
        {
        }
    }

    /// <summary>The program's one store of target libraries and their targets.</summary>
    public class ColorDataStore : ColorDataSource, ITargetDataSource
    {
        /// <summary>The patch types that RemoveLibraryItem asks for besides General; General lists every other target.</summary>
        private static readonly EPatchType[] SpecificPatchTypes =
            { EPatchType.Overprint, EPatchType.Solid, EPatchType.Highlight, EPatchType.VLVU, EPatchType.Fogging };

        private readonly List<Library> _libraries = new List<Library>();
        private readonly List<InkDefinition> _inkDefinitions = new List<InkDefinition>();
        private int _nextId = 1;

        private class Library
        {
            public int Id;
            public TemplateColorGroup Group;
            public readonly List<Ink> Inks = new List<Ink>();
            public readonly List<StoredTarget> Targets = new List<StoredTarget>();
        }

        private class StoredTarget
        {
            public string Name;
            public EPatchType ColorType;
            public XElement Xml;
        }

        public override int AddColor(string strGroupName, Ink ink)
        {
            var library = Find(strGroupName, true);
            library.Inks.RemoveAll(i => i.Name == ink.Name);
            library.Inks.Add(ink);
            return library.Id;
        }

        public override int AddColorGroup(string colorGroupName, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus)
        {
            if (Find(colorGroupName, false) != null)
            {
                throw new ApplicationException("Target library [ " + colorGroupName + " ] already exists.");
            }
            var library = new Library { Id = _nextId++, Group = new TemplateColorGroup { Name = colorGroupName } };
            SetOnlinePalette(library.Group, plPaletteOID, plVersion, plExpiration, plStatus);
            _libraries.Add(library);
            return library.Id;
        }

        public override void DeleteColor(string strColorGroupName, string strColorName)
        {
            Find(strColorGroupName, true).Targets.RemoveAll(t => t.Name == strColorName);
        }

        /// <summary>No project templates exist here, so every stored target can be deleted.</summary>
        public override bool CanDeleteColor(string strColorGroupName, string strColorName)
        {
            return HasTargetColor(strColorName, strColorGroupName);
        }

        /// <summary>A library can be deleted once it holds no targets.</summary>
        public override bool CanDeleteColorGroup(string strColorGroupName)
        {
            var library = Find(strColorGroupName, false);
            return library != null && library.Targets.Count == 0;
        }

        public override void DeleteColorGroup(string strColorGroupName)
        {
            _libraries.Remove(Find(strColorGroupName, true));
        }

        public override void DeletePantoneLiveColorGroups()
        {
            _libraries.RemoveAll(l => l.Group.PLPaletteOID != null);
        }

        /// <summary>Marks every online palette as expired now.</summary>
        public override void InvalidatePantoneLiveColorGroups()
        {
            foreach (var group in _libraries.Select(l => l.Group).Where(g => g.PLPaletteOID != null))
            {
                SetOnlinePalette(group, group.PLPaletteOID, group.PLVersion, DateTime.Now, group.PLStatus);
            }
        }

        public override List<TemplateColorGroup> ListColorGroups()
        {
            return _libraries.Select(l => l.Group).ToList();
        }

        public override TemplateColorGroup LoadTemplateColorGroup(string colorGroupName)
        {
            return Find(colorGroupName, false)?.Group;
        }

        public override ArrayList ListInkNames(string strColorGroupName)
        {
            return new ArrayList(Find(strColorGroupName, true).Inks.Select(i => i.Name).ToArray());
        }

        public override ArrayList ListTargetColorNames(string strColorGroupName, EPatchType ePatchType)
        {
            var library = Find(strColorGroupName, false);
            if (library == null)
            {
                return new ArrayList();
            }
            var targets = ePatchType == EPatchType.General
                ? library.Targets.Where(t => !SpecificPatchTypes.Contains(t.ColorType))
                : library.Targets.Where(t => t.ColorType == ePatchType);
            return new ArrayList(targets.Select(t => t.Name).ToArray());
        }

        public override Ink LoadInk(string strColorGroupName, string strColorName)
        {
            return Find(strColorGroupName, true).Inks.FirstOrDefault(i => i.Name == strColorName);
        }

        public override InkDefinition LoadInkDefinition(string name)
        {
            return _inkDefinitions.FirstOrDefault(d => d.Name == name);
        }

        public override TargetColor LoadTargetColor(string strColorName, string strColorGroupName)
        {
            return LoadTarget(strColorName, strColorGroupName)?.TargetColor;
        }

        /// <summary>Only online-palette colours have a palette id, and none are stored here.</summary>
        public override TargetColor LoadTargetColor(Guid plGuid)
        {
            return null;
        }

        public override int RenameTargetColor(string strColorGroupName, string strColorName, string strNewColorName)
        {
            var library = Find(strColorGroupName, true);
            if (library.Targets.Any(t => t.Name == strNewColorName))
            {
                throw new ApplicationException("Target [ " + strNewColorName + " ] already exists.");
            }
            var stored = library.Targets.First(t => t.Name == strColorName);
            stored.Name = strNewColorName;
            TtlTargetSerializer.RenameColor(stored.Xml, strNewColorName);
            return library.Id;
        }

        public override int RenameColorGroup(string strCurrentName, string strNewName)
        {
            var library = Find(strCurrentName, true);
            if (strNewName != strCurrentName && Find(strNewName, false) != null)
            {
                throw new ApplicationException("Target library [ " + strNewName + " ] already exists.");
            }
            library.Group.Name = strNewName;
            foreach (var stored in library.Targets)
            {
                TtlTargetSerializer.RenameGroup(stored.Xml, strCurrentName, strNewName);
            }
            return library.Id;
        }

        public override int StoreInkDefinition(InkDefinition inkDefn)
        {
            _inkDefinitions.RemoveAll(d => d.Name == inkDefn.Name);
            _inkDefinitions.Add(inkDefn);
            return _inkDefinitions.Count;
        }

        public override bool HasTargetColor(string strColorName, string strColorGroupName)
        {
            var library = Find(strColorGroupName, false);
            return library != null && library.Targets.Any(t => t.Name == strColorName);
        }

        public override IList<TemplateColorGroup> GetTemplateColorGroups()
        {
            return ListColorGroups();
        }

        public override void UpdateColorGroup(int coGrId, string colorGroupName, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus)
        {
            var library = _libraries.First(l => l.Id == coGrId);
            if (library.Group.Name != colorGroupName)
            {
                RenameColorGroup(library.Group.Name, colorGroupName);
            }
            SetOnlinePalette(library.Group, plPaletteOID, plVersion, plExpiration, plStatus);
        }

        public ArrayList ListTargetNames(string lib)
        {
            var library = Find(lib, false);
            return library == null ? new ArrayList() : new ArrayList(library.Targets.Select(t => t.Name).ToArray());
        }

        public ArrayList ListTargetLibraryNames()
        {
            return new ArrayList(_libraries.Select(l => l.Group.Name).ToArray());
        }

        /// <summary>A new copy of the stored target, or null when the library holds no target of that name.</summary>
        public Target LoadTarget(string name, string lib)
        {
            var stored = Find(lib, false)?.Targets.FirstOrDefault(t => t.Name == name);
            return stored == null ? null : TtlTargetSerializer.ReadTarget(stored.Xml);
        }

        /// <summary>
        /// Stores the target in the library its colour names (created when new), replacing the target of the same
        /// name there.
        /// </summary>
        public void StoreTarget(Target target)
        {
            TargetColor color = target.TargetColor;
            var library = Find(color.ColorGroupName, false);
            if (library == null)
            {
                AddColorGroup(color.ColorGroupName, null, 0, null, 0);
                library = Find(color.ColorGroupName, true);
            }
            var stored = new StoredTarget { Name = color.ColorName, ColorType = color.ColorType, Xml = TtlTargetSerializer.WriteTarget(target) };
            int index = library.Targets.FindIndex(t => t.Name == stored.Name);
            if (index < 0)
            {
                library.Targets.Add(stored);
            }
            else
            {
                library.Targets[index] = stored;
            }
        }

        private Library Find(string name, bool mustExist)
        {
            var library = _libraries.FirstOrDefault(l => l.Group.Name == name);
            if (library == null && mustExist)
            {
                throw new ApplicationException("Target library [ " + name + " ] does not exist.");
            }
            return library;
        }

        private static void SetOnlinePalette(TemplateColorGroup group, string plPaletteOID, int plVersion, DateTime? plExpiration, int plStatus)
        {
            group.PLPaletteOID = plPaletteOID;
            group.PLVersion = plVersion;
            group.PLExpiration = plExpiration;
            group.PLStatus = plStatus;
        }
    }
}
