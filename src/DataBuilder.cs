/*
 * Converts a tree of nine Data classes to and from the protobuf wire format by overriding the
 * hooks of protobuf-net's TypeModel, with one hand-written Write and Read pair per class.
 * GetKeyImpl maps a Type to its position in knownTypes, and Serialize and Deserialize switch on
 * that same position to pick the matching overload, so the array order and both switches must stay
 * in step. Writing starts at Data.Root and goes down into Options and PackageTables, then into
 * Package, LevelTables, Level, Page, TimeAttack and PackageAchievement through length-prefixed
 * sub-items. Reading walks the same tree and merges incoming fields into an existing instance when
 * one is passed in.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
/// <summary>
/// The class keeps no instance state; its one field is static and read-only, so every method can
/// run with no setup before it.
/// </summary>
public sealed class DataBuilder : TypeModel
{
    public DataBuilder()
    {
    }

    /// <summary>
    /// Position in this array is the key that GetKeyImpl returns and that the Serialize and
    /// Deserialize switches test: Level is 0, LevelTables 1, Page 2, Options 3, Package 4,
    /// PackageAchievement 5, PackageTables 6, Root 7, TimeAttack 8. Reordering or inserting entries
    /// without editing both switches would send objects to the wrong Write or Read overload and
    /// cast them to the wrong type.
    /// </summary>
    static readonly Type[] knownTypes = new Type[] {
        typeof(Data.Level),
        typeof(Data.LevelTables),
        typeof(Data.LevelTables.Page),
        typeof(Data.Options),
        typeof(Data.Package),
        typeof(Data.PackageAchievement),
        typeof(Data.PackageTables),
        typeof(Data.Root),
        typeof(Data.TimeAttack)
    };

    /// <summary>
    /// Emits the fields of a Level in ascending field-number order, with 100 last. A field is
    /// written only when it holds a non-default value, so a zero width or height, or a null array,
    /// adds no bytes.
    /// </summary>
    static void Write(Data.Level obj, ProtoWriter dest)
    {
        // Only the exact class is accepted; a derived instance raises an error through TypeModel
        // instead of silently losing the fields the subclass adds.
        if (obj.GetType() != typeof(Data.Level)) ThrowUnexpectedSubtype(typeof(Data.Level), obj.GetType());
        Int32 number;
        // Zero is skipped because a reader that never sees field 1 leaves width at its default, so
        // writing it would spend bytes and change nothing.
        if ((number = obj.width) != default(Int32))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
            ProtoWriter.WriteInt32(number, dest);
        }
        if ((number = obj.height) != default(Int32))
        {
            ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
            ProtoWriter.WriteInt32(number, dest);
        }
        Byte[][] flows;
        if ((flows = obj.flows) != null)
        {
            // Each inner array becomes its own field-3 record with its own header and length
            // prefix, which is how protobuf stores a repeated bytes field; three rows produce
            // three field-3 entries.
            foreach (Byte[] item in flows)
            {
                // Null rows are dropped, so a flows array of [a, null, b] reads back as [a, b] and
                // the row indices after the gap shift down by one.
                if (item == null) continue;
                {
                    ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
                    ProtoWriter.WriteBytes(item, dest);
                }
            }
        }
        Byte[] bytes;
        if ((bytes = obj.bridge) != null)
        {
            // The single-array fields 4 to 7 use the length-delimited wire type and carry their
            // bytes unchanged; an empty but non-null array is still written as a zero-length
            // field.
            ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
            ProtoWriter.WriteBytes(bytes, dest);
        }
        if ((bytes = obj.block) != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
            ProtoWriter.WriteBytes(bytes, dest);
        }
        if ((bytes = obj.bend) != null)
        {
            ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
            ProtoWriter.WriteBytes(bytes, dest);
        }
        if ((bytes = obj.cross) != null)
        {
            ProtoWriter.WriteFieldHeader(7, WireType.String, dest);
            ProtoWriter.WriteBytes(bytes, dest);
        }
        String text;
        if ((text = obj.key) != null)
        {
            // Field 100 holds the key string; Options, Package, PackageAchievement, PackageTables
            // and TimeAttack also put their key at 100, while LevelTables, Page and Root have no
            // key field.
            ProtoWriter.WriteFieldHeader(100, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Reads fields in whatever order they arrive, so it does not depend on the order Write uses.
    /// When obj is null, a Level is created the first time any field appears, or at the end if the
    /// message is empty, so the result is never null.
    /// </summary>
    static Data.Level Read(Data.Level obj, ProtoReader source)
    {
        Int32 field;
        // ReadFieldHeader returns 0 when the stream or the current length-limited sub-item runs
        // out, which ends the loop; a nested Level stops at its own boundary and does not read
        // into the next sibling.
        while ((field = source.ReadFieldHeader()) > 0)
        {
            Int32 oldCount;
            switch (field)
            {
                default:
                    // An unknown field number still forces the instance into existence and is then
                    // skipped by its wire type, so data written by a newer layout is tolerated and
                    // dropped.
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    source.SkipField();
                    break;
                case 1:
                    // NoteObject registers the new instance with the reader right after
                    // construction, before any of its fields are filled in.
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    obj.width = source.ReadInt32();
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    obj.height = source.ReadInt32();
                    break;
                case 3:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    // Repeated field 3 merges with any rows already on obj, which protobuf
                    // requires when the same field appears in several separate runs or when the
                    // caller passes in a populated object.
                    Byte[][] oldFlows = obj.flows, flows;
                    List<Byte[]> flowList = new List<Byte[]>();
                    do
                    {
                        // Passing null to AppendBytes gives each row a new array instead of
                        // joining it onto an earlier row.
                        flowList.Add(ProtoReader.AppendBytes(null, source));
                    } while (source.TryReadFieldHeader(field));
                    // Example: obj already holds 2 rows and this run reads 3, so oldCount is 2,
                    // the new array has length 5, old rows go to indices 0 and 1, and new rows go
                    // to indices 2, 3 and 4.
                    oldCount = oldFlows == null ? 0 : oldFlows.Length;
                    flows = new Byte[oldCount + flowList.Count][];
                    // CopyTo on a null array would throw, so the copy runs only when there are old
                    // rows.
                    if (oldCount != 0) oldFlows.CopyTo(flows, 0);
                    flowList.CopyTo(flows, oldCount);
                    obj.flows = flows;
                    break;
                case 4:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    Byte[] bytes;
                    // AppendBytes adds the incoming bytes after whatever obj.bridge already holds,
                    // so a field 4 that shows up twice ends up as the two payloads joined together
                    // rather than the later one replacing the earlier.
                    if ((bytes = ProtoReader.AppendBytes(obj.bridge, source)) != null) obj.bridge = bytes;
                    break;
                case 5:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    if ((bytes = ProtoReader.AppendBytes(obj.block, source)) != null) obj.block = bytes;
                    break;
                case 6:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    if ((bytes = ProtoReader.AppendBytes(obj.bend, source)) != null) obj.bend = bytes;
                    break;
                case 7:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    if ((bytes = ProtoReader.AppendBytes(obj.cross, source)) != null) obj.cross = bytes;
                    break;
                case 100:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
                    // The null check keeps an existing key when ReadString yields no value.
                    String text; if ((text = source.ReadString()) != null) obj.key = text;
                    break;
            }
        }
        // An empty message, or one read with obj null, still yields a fresh Level, so callers get
        // an object rather than null.
        if (obj == null) ProtoReader.NoteObject(obj = new Data.Level(), source);
        return obj;
    }


    /// <summary>
    /// Writes every non-null page as a field-1 sub-message and then every non-null level as a
    /// field-2 sub-message; all pages come before any levels on the wire.
    /// </summary>
    static void Write(Data.LevelTables obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.LevelTables)) ThrowUnexpectedSubtype(typeof(Data.LevelTables), obj.GetType());
        Data.LevelTables.Page[] pages;
        SubItemToken tok;
        if ((pages = obj.pages) != null)
        {
            foreach (Data.LevelTables.Page page in pages)
            {
                if (page == null) continue;
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
                    // StartSubItem and EndSubItem wrap the nested write so the writer can put a
                    // length before the Page body; each StartSubItem must be closed by its
                    // matching EndSubItem, or the enclosing lengths come out wrong.
                    tok = ProtoWriter.StartSubItem(page, dest);
                    Write(page, dest);
                    ProtoWriter.EndSubItem(tok, dest);
                }
            }
        }
        Data.Level[] levels;
        if ((levels = obj.levels) != null)
        {
            foreach (Data.Level level in levels)
            {
                // As with pages, null entries in levels are dropped, so positions in the levels
                // array after a null shift after a round trip.
                if (level == null) continue;
                {
                    ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
                    tok = ProtoWriter.StartSubItem(level, dest);
                    Write(level, dest);
                    ProtoWriter.EndSubItem(tok, dest);
                }
            }
        }
    }
    /// <summary>
    /// Mirrors the merge logic of the Level reader: the repeated fields 1 and 2 append new elements
    /// to any array obj already holds, and unknown fields are skipped.
    /// </summary>
    static Data.LevelTables Read(Data.LevelTables obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            Data.LevelTables.Page[] oldPages;
            List<Data.LevelTables.Page> pageList;
            Int32 oldCount;
            Data.Level[] oldLevels;
            List<Data.Level> levelList;
            SubItemToken tok;
            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables(), source);
                    source.SkipField();
                    break;
                case 1:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables(), source);
                    oldPages = obj.pages;
                    pageList = new List<Data.LevelTables.Page>();
                    do
                    {
                        // StartSubItem reads the length prefix and limits the reader to that many
                        // bytes, so the nested Read call stops at the end of the page instead of
                        // reading the fields that follow.
                        tok = ProtoReader.StartSubItem(source);
                        // default(Page) is null, so each element is a new instance rather than a
                        // merge into an existing page.
                        pageList.Add(Read(default(Data.LevelTables.Page), source));
                        ProtoReader.EndSubItem(tok, source);
                    } while (source.TryReadFieldHeader(field));
                    Data.LevelTables.Page[] pages;
                    // Example: 4 pages already present plus a run of 2 gives a 6-element array
                    // with the new pages at indices 4 and 5.
                    oldCount = oldPages == null ? 0 : oldPages.Length;
                    pages = new Data.LevelTables.Page[oldCount + pageList.Count];
                    if (oldCount != 0) oldPages.CopyTo(pages, 0);
                    pageList.CopyTo(pages, oldCount);
                    obj.pages = pages;
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables(), source);
                    oldLevels = obj.levels;
                    levelList = new List<Data.Level>();
                    do
                    {
                        tok = ProtoReader.StartSubItem(source);
                        levelList.Add(Read(default(Data.Level), source));
                        ProtoReader.EndSubItem(tok, source);
                    } while (source.TryReadFieldHeader(field));
                    Data.Level[] levels;
                    oldCount = oldLevels == null ? 0 : oldLevels.Length;
                    // Levels merge the same way: old ones keep their indices and those read in
                    // this run follow them.
                    levels = new Data.Level[oldCount + levelList.Count];
                    if (oldCount != 0) oldLevels.CopyTo(levels, 0);
                    levelList.CopyTo(levels, oldCount);
                    obj.levels = levels;
                    break;
            }
        }
        if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables(), source);
        return obj;
    }


    /// <summary>
    /// Writes num, title and comment as fields 1 to 3, leaving out a zero num and null strings.
    /// </summary>
    static void Write(Data.LevelTables.Page obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.LevelTables.Page)) ThrowUnexpectedSubtype(typeof(Data.LevelTables.Page), obj.GetType());
        Int32 number;
        if ((number = obj.num) != default(Int32))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
            ProtoWriter.WriteInt32(number, dest);
        }
        String text;
        if ((text = obj.title) != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.comment) != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Reads fields 1 to 3 in any order; a later copy of the same field overwrites the earlier
    /// value, except that a null string from ReadString does not replace a title or comment already
    /// set.
    /// </summary>
    static Data.LevelTables.Page Read(Data.LevelTables.Page obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables.Page(), source);
                    source.SkipField();
                    break;
                case 1:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables.Page(), source);
                    obj.num = source.ReadInt32();
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables.Page(), source);
                    String text; if ((text = source.ReadString()) != null) obj.title = text;
                    break;
                case 3:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables.Page(), source);
                    if ((text = source.ReadString()) != null) obj.comment = text;
                    break;
            }
        }
        // An empty page message still produces an instance, matching the other Read overloads.
        if (obj == null) ProtoReader.NoteObject(obj = new Data.LevelTables.Page(), source);
        return obj;
    }


    /// <summary>
    /// Options carries only its key as field 100; a null key writes an empty message, which the
    /// reader turns back into a new Options with no key set.
    /// </summary>
    static void Write(Data.Options obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.Options)) ThrowUnexpectedSubtype(typeof(Data.Options), obj.GetType());
        String text;
        if ((text = obj.key) != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Any field other than 100 is skipped, so fields Options does not define do not break reading.
    /// </summary>
    static Data.Options Read(Data.Options obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {

            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Options(), source);
                    source.SkipField();
                    break;
                case 100:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Options(), source);
                    String text; if ((text = source.ReadString()) != null) obj.key = text;
                    break;
            }
        }
        if (obj == null) ProtoReader.NoteObject(obj = new Data.Options(), source);
        return obj;
    }


    /// <summary>
    /// Writes the scalar and string fields 1 to 9, then the nested LevelTables at 11, the repeated
    /// TimeAttack entries at 12, and the key at 100; no field 10 is written or read.
    /// </summary>
    static void Write(Data.Package obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.Package)) ThrowUnexpectedSubtype(typeof(Data.Package), obj.GetType());
        Int32 number;
        if ((number = obj.num) != default(Int32))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
            ProtoWriter.WriteInt32(number, dest);
        }
        String text;
        if ((text = obj.name) != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.display) != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.description) != null)
        {
            ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        Byte[] bytes;
        // color is raw bytes rather than a string, so it goes through WriteBytes and is not
        // text-encoded.
        if ((bytes = obj.color) != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
            ProtoWriter.WriteBytes(bytes, dest);
        }
        if ((text = obj.clear) != null)
        {
            ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.perfect) != null)
        {
            ProtoWriter.WriteFieldHeader(7, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.iap) != null)
        {
            ProtoWriter.WriteFieldHeader(8, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        // count follows the same rule as num: zero is left out and reads back as the default.
        if ((number = obj.count) != default(Int32))
        {
            ProtoWriter.WriteFieldHeader(9, WireType.Variant, dest);
            ProtoWriter.WriteInt32(number, dest);
        }
        Data.LevelTables levelTables;
        if ((levelTables = obj.levelTables) != null)
        {
            // The nested LevelTables is written once as a sub-message; an empty but non-null
            // LevelTables still gives a zero-length field 11, which the reader turns back into an
            // object.
            ProtoWriter.WriteFieldHeader(11, WireType.String, dest);
            SubItemToken tok = ProtoWriter.StartSubItem(levelTables, dest);
            Write(levelTables, dest);
            ProtoWriter.EndSubItem(tok, dest);
        }
        Data.TimeAttack[] timeAttacks;
        if ((timeAttacks = obj.timeAttack) != null)
        {
            // Each non-null TimeAttack becomes its own field-12 sub-message; nulls are dropped and
            // later entries shift down.
            foreach (Data.TimeAttack timeAttack in timeAttacks)
            {
                if (timeAttack == null) continue;
                {
                    ProtoWriter.WriteFieldHeader(12, WireType.String, dest);
                    // tok1 is kept apart from tok, but each StartSubItem here is still closed by
                    // its EndSubItem before the next field is written.
                    SubItemToken tok1 = ProtoWriter.StartSubItem(timeAttack, dest);
                    Write(timeAttack, dest);
                    ProtoWriter.EndSubItem(tok1, dest);
                }
            }
        }
        if ((text = obj.key) != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Strings and ints overwrite on repeat, color joins bytes through AppendBytes, levelTables
    /// merges into the existing child, and timeAttack appends elements, so reading two Package
    /// messages into one object merges them by field kind.
    /// </summary>
    static Data.Package Read(Data.Package obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            String text;
            Byte[] bytes;
            Data.LevelTables levelTables;
            SubItemToken tok;
            Data.TimeAttack[] oldTimeAttacks;
            List<Data.TimeAttack> timeAttackList;
            Int32 oldCount;
            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    source.SkipField();
                    break;
                case 1:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    obj.num = source.ReadInt32();
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    if ((text = source.ReadString()) != null) obj.name = text;
                    break;
                case 3:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    if ((text = source.ReadString()) != null) obj.display = text;
                    break;
                case 4:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    if ((text = source.ReadString()) != null) obj.description = text;
                    break;
                case 5:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    // A second field 5 is appended to the existing color bytes rather than
                    // replacing them.
                    if ((bytes = ProtoReader.AppendBytes(obj.color, source)) != null) obj.color = bytes;
                    break;
                case 6:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    if ((text = source.ReadString()) != null) obj.clear = text;
                    break;
                case 7:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    if ((text = source.ReadString()) != null) obj.perfect = text;
                    break;
                case 8:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    if ((text = source.ReadString()) != null) obj.iap = text;
                    break;
                case 9:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    obj.count = source.ReadInt32();
                    break;
                case 11:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    tok = ProtoReader.StartSubItem(source);
                    // Passing obj.levelTables lets the nested reader merge into the current child;
                    // when it is null, the reader creates one, so a new child is stored only when
                    // none existed.
                    levelTables = Read(obj.levelTables, source);
                    ProtoReader.EndSubItem(tok, source);
                    // The Read overloads used here do not return null, so the check only guards
                    // the assignment.
                    if (levelTables != null) obj.levelTables = levelTables;
                    break;
                case 12:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    // The current array is captured before the run is read so that its entries can
                    // be copied to the front of the new array.
                    oldTimeAttacks = obj.timeAttack;
                    timeAttackList = new List<Data.TimeAttack>();
                    do
                    {
                        tok = ProtoReader.StartSubItem(source);
                        timeAttackList.Add(Read(default(Data.TimeAttack), source));
                        ProtoReader.EndSubItem(tok, source);
                    } while (source.TryReadFieldHeader(field));
                    Data.TimeAttack[] timeAttacks;
                    oldCount = oldTimeAttacks == null ? 0 : oldTimeAttacks.Length;
                    // Example: no old entries and 3 read gives oldCount 0, a length-3 array, and
                    // no copy of old entries.
                    timeAttacks = new Data.TimeAttack[oldCount + timeAttackList.Count];
                    if (oldCount != 0) oldTimeAttacks.CopyTo(timeAttacks, 0);
                    timeAttackList.CopyTo(timeAttacks, oldCount);
                    obj.timeAttack = timeAttacks;
                    break;
                case 100:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
                    if ((text = source.ReadString()) != null) obj.key = text;
                    break;
            }
        }
        if (obj == null) ProtoReader.NoteObject(obj = new Data.Package(), source);
        return obj;
    }


    /// <summary>
    /// Writes count, clear, perfect and key, leaving out zero and null values the same way the
    /// other Write overloads do.
    /// </summary>
    static void Write(Data.PackageAchievement obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.PackageAchievement)) ThrowUnexpectedSubtype(typeof(Data.PackageAchievement), obj.GetType());
        Int32 number;
        if ((number = obj.count) != default(Int32))
        {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
            ProtoWriter.WriteInt32(number, dest);
        }
        String text;
        if ((text = obj.clear) != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.perfect) != null)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.key) != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Reads the four fields in any order; later values for the same field replace earlier ones,
    /// except that a null string does not clear one already set.
    /// </summary>
    static Data.PackageAchievement Read(Data.PackageAchievement obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageAchievement(), source);
                    source.SkipField();
                    break;
                case 1:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageAchievement(), source);
                    obj.count = source.ReadInt32();
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageAchievement(), source);
                    String text; if ((text = source.ReadString()) != null) obj.clear = text;
                    break;
                case 3:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageAchievement(), source);
                    if ((text = source.ReadString()) != null) obj.perfect = text;
                    break;
                case 100:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageAchievement(), source);
                    if ((text = source.ReadString()) != null) obj.key = text;
                    break;
            }
        }
        if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageAchievement(), source);
        return obj;
    }


    /// <summary>
    /// Writes three repeated sub-message lists in turn, packages at 1, trialPackages at 2 and
    /// achievements at 3, and then the key at 100; null entries are dropped from each list.
    /// </summary>
    static void Write(Data.PackageTables obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.PackageTables)) ThrowUnexpectedSubtype(typeof(Data.PackageTables), obj.GetType());
        Data.Package[] packages;
        SubItemToken tok;
        if ((packages = obj.packages) != null)
        {
            foreach (Data.Package package in packages)
            {
                if (package == null) continue;
                {
                    ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
                    tok = ProtoWriter.StartSubItem(package, dest);
                    Write(package, dest);
                    ProtoWriter.EndSubItem(tok, dest);
                }
            }
        }
        // The same packages variable is reused for trialPackages; both lists go through the same
        // Package writer and differ only in field number.
        if ((packages = obj.trialPackages) != null)
        {
            foreach (Data.Package package in packages)
            {
                if (package == null) continue;
                {
                    ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
                    tok = ProtoWriter.StartSubItem(package, dest);
                    Write(package, dest);
                    ProtoWriter.EndSubItem(tok, dest);
                }
            }
        }
        // Achievements use the PackageAchievement writer, which writes a different field layout
        // from Package even though both have count, clear, perfect and key.
        Data.PackageAchievement[] achievements;
        if ((achievements = obj.achievements) != null)
        {
            foreach (Data.PackageAchievement achievement in achievements)
            {
                if (achievement == null) continue;
                {
                    ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
                    tok = ProtoWriter.StartSubItem(achievement, dest);
                    Write(achievement, dest);
                    ProtoWriter.EndSubItem(tok, dest);
                }
            }
        }
        String text;
        if ((text = obj.key) != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Each of the three lists is read with the same collect-then-append pattern, so entries
    /// already on obj stay first and each list grows on its own.
    /// </summary>
    static Data.PackageTables Read(Data.PackageTables obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            Data.Package[] oldTrialPackages, oldPackages;
            List<Data.Package> packageList;
            Int32 oldCount;
            Data.PackageAchievement[] oldAchievements;
            List<Data.PackageAchievement> achievementList;
            SubItemToken tok;
            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageTables(), source);
                    source.SkipField();
                    break;
                case 1:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageTables(), source);
                    oldPackages = obj.packages;
                    // packageList is built anew for each run, so no state carries over from one
                    // run to the next or between the field-1 and field-2 cases.
                    packageList = new List<Data.Package>();
                    do
                    {
                        tok = ProtoReader.StartSubItem(source);
                        packageList.Add(Read(default(Data.Package), source));
                        ProtoReader.EndSubItem(tok, source);
                    } while (source.TryReadFieldHeader(field));
                    Data.Package[] packages;
                    oldCount = oldPackages == null ? 0 : oldPackages.Length;
                    packages = new Data.Package[oldCount + packageList.Count];
                    if (oldCount != 0) oldPackages.CopyTo(packages, 0);
                    packageList.CopyTo(packages, oldCount);
                    obj.packages = packages;
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageTables(), source);
                    // Field 2 fills trialPackages, not packages, although both hold Package
                    // objects and are read by the same reader.
                    oldTrialPackages = obj.trialPackages;
                    packageList = new List<Data.Package>();
                    do
                    {
                        tok = ProtoReader.StartSubItem(source);
                        packageList.Add(Read(default(Data.Package), source));
                        ProtoReader.EndSubItem(tok, source);
                    } while (source.TryReadFieldHeader(field));
                    Data.Package[] trialPackages;
                    oldCount = oldTrialPackages == null ? 0 : oldTrialPackages.Length;
                    trialPackages = new Data.Package[oldCount + packageList.Count];
                    if (oldCount != 0) oldTrialPackages.CopyTo(trialPackages, 0);
                    packageList.CopyTo(trialPackages, oldCount);
                    obj.trialPackages = trialPackages;
                    break;
                case 3:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageTables(), source);
                    oldAchievements = obj.achievements;
                    achievementList = new List<Data.PackageAchievement>();
                    do
                    {
                        tok = ProtoReader.StartSubItem(source);
                        achievementList.Add(Read(default(Data.PackageAchievement), source));
                        ProtoReader.EndSubItem(tok, source);
                    } while (source.TryReadFieldHeader(field));
                    Data.PackageAchievement[] achievements;
                    oldCount = oldAchievements == null ? 0 : oldAchievements.Length;
                    // Example: 1 existing achievement and a run of 2 gives a 3-element array with
                    // the new entries at indices 1 and 2.
                    achievements = new Data.PackageAchievement[oldCount + achievementList.Count];
                    if (oldCount != 0) oldAchievements.CopyTo(achievements, 0);
                    achievementList.CopyTo(achievements, oldCount);
                    obj.achievements = achievements;
                    break;
                case 100:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageTables(), source);
                    String text; if ((text = source.ReadString()) != null) obj.key = text;
                    break;
            }
        }
        if (obj == null) ProtoReader.NoteObject(obj = new Data.PackageTables(), source);
        return obj;
    }


    /// <summary>
    /// Writes the top of the tree: options as field 1 and packageTables as field 2, each as one
    /// length-prefixed sub-message and each left out when null.
    /// </summary>
    static void Write(Data.Root obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.Root)) ThrowUnexpectedSubtype(typeof(Data.Root), obj.GetType());
        Data.Options options;
        if ((options = obj.options) != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
            SubItemToken tok = ProtoWriter.StartSubItem(options, dest);
            Write(options, dest);
            ProtoWriter.EndSubItem(tok, dest);
        }
        Data.PackageTables packageTables;
        if ((packageTables = obj.packageTables) != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            SubItemToken tok1 = ProtoWriter.StartSubItem(packageTables, dest);
            Write(packageTables, dest);
            ProtoWriter.EndSubItem(tok1, dest);
        }
    }
    /// <summary>
    /// Reads the top of the tree; both children are merged into any existing instances on obj, so
    /// deserializing into a populated Root adds to the data it already holds rather than replacing
    /// it.
    /// </summary>
    static Data.Root Read(Data.Root obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            Data.Options options;
            SubItemToken tok;
            Data.PackageTables packageTables;
            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Root(), source);
                    source.SkipField();
                    break;
                case 1:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Root(), source);
                    // The sub-item token limits the nested read to the Options bytes; EndSubItem
                    // then checks that the nested reader stopped exactly at that limit before the
                    // outer loop goes on.
                    tok = ProtoReader.StartSubItem(source);
                    options = Read(obj.options, source);
                    ProtoReader.EndSubItem(tok, source);
                    if (options != null) obj.options = options;
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.Root(), source);
                    tok = ProtoReader.StartSubItem(source);
                    // PackageTables may be large, but it is read the same way as Options: one
                    // bounded sub-item merged into obj.packageTables.
                    packageTables = Read(obj.packageTables, source);
                    ProtoReader.EndSubItem(tok, source);
                    if (packageTables != null) obj.packageTables = packageTables;
                    break;
            }
        }
        if (obj == null) ProtoReader.NoteObject(obj = new Data.Root(), source);
        return obj;
    }


    /// <summary>
    /// Writes name, title, time and key; time uses the varint wire type and a zero time is left
    /// out.
    /// </summary>
    static void Write(Data.TimeAttack obj, ProtoWriter dest)
    {
        if (obj.GetType() != typeof(Data.TimeAttack)) ThrowUnexpectedSubtype(typeof(Data.TimeAttack), obj.GetType());
        String text;
        if ((text = obj.name) != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        if ((text = obj.title) != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
        Int32 number;
        if ((number = obj.time) != default(Int32))
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
            ProtoWriter.WriteInt32(number, dest);
        }
        if ((text = obj.key) != null)
        {
            ProtoWriter.WriteFieldHeader(100, WireType.String, dest);
            ProtoWriter.WriteString(text, dest);
        }
    }
    /// <summary>
    /// Reads the four fields in any order; an absent time leaves the instance's time at its
    /// default, and a null string leaves the field it would set unchanged.
    /// </summary>
    static Data.TimeAttack Read(Data.TimeAttack obj, ProtoReader source)
    {
        Int32 field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            switch (field)
            {
                default:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.TimeAttack(), source);
                    source.SkipField();
                    break;
                case 1:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.TimeAttack(), source);
                    String text; if ((text = source.ReadString()) != null) obj.name = text;
                    break;
                case 2:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.TimeAttack(), source);
                    if ((text = source.ReadString()) != null) obj.title = text;
                    break;
                case 3:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.TimeAttack(), source);
                    obj.time = source.ReadInt32();
                    break;
                case 100:
                    if (obj == null) ProtoReader.NoteObject(obj = new Data.TimeAttack(), source);
                    if ((text = source.ReadString()) != null) obj.key = text;
                    break;
            }
        }
        if (obj == null) ProtoReader.NoteObject(obj = new Data.TimeAttack(), source);
        return obj;
    }

    /// <summary>
    /// Array.IndexOf returns -1 for a type not in knownTypes, which is outside every case in
    /// Serialize and Deserialize.
    /// </summary>
    protected override int GetKeyImpl(Type type)
    {
        return Array.IndexOf(knownTypes, type);
    }

    /// <summary>
    /// Dispatches on the key from GetKeyImpl and casts value to the matching class before calling
    /// its writer; a key outside 0 to 8 matches no case, so nothing is written.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        switch (key)
        {
            case 0:
                Write((Data.Level)value, dest);
                return;
            case 1:
                Write((Data.LevelTables)value, dest);
                return;
            case 2:
                Write((Data.LevelTables.Page)value, dest);
                return;
            case 3:
                Write((Data.Options)value, dest);
                return;
            case 4:
                Write((Data.Package)value, dest);
                return;
            case 5:
                Write((Data.PackageAchievement)value, dest);
                return;
            case 6:
                Write((Data.PackageTables)value, dest);
                return;
            case 7:
                Write((Data.Root)value, dest);
                return;
            case 8:
                Write((Data.TimeAttack)value, dest);
                return;
        }
    }

    /// <summary>
    /// Passes value through so the Read overload can merge into an existing object; a null value
    /// makes that overload create one, so the known keys give a non-null result.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        switch (key)
        {
            case 0:
                return Read((Data.Level)value, source);
            case 1:
                return Read((Data.LevelTables)value, source);
            case 2:
                return Read((Data.LevelTables.Page)value, source);
            case 3:
                return Read((Data.Options)value, source);
            case 4:
                return Read((Data.Package)value, source);
            case 5:
                return Read((Data.PackageAchievement)value, source);
            case 6:
                return Read((Data.PackageTables)value, source);
            case 7:
                return Read((Data.Root)value, source);
            case 8:
                return Read((Data.TimeAttack)value, source);
            // Keys outside 0 to 8, including the -1 that GetKeyImpl gives for an unlisted type,
            // read nothing and return null.
            default:
                return null;
        }
    }
}
