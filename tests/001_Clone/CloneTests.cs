/*
 * Exercises the clone library through small model classes whose property attributes mark each
 * property as a key, copied, deeply cloned, compared, skipped, filtered, converted or aliased.
 * Each test builds instances, runs one operation and asserts the resulting values. The first group
 * of classes drives Clone, AssignTo and CompareWith, and the Customer/DTO group drives CopyHelper
 * in both directions. The Remote/Local group drives SyncHelper with alias chains and foreign-key
 * events, and the rest feed ValueConverterManager and the static ID and flag helpers on Cloneable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Attributes.ValueConverters;
using TELSALIA.Clone.Classes;
using TELSALIA.Clone.Extensions;
using TELSALIA.Clone.Interfaces;
using Xunit;

namespace Prideren.Tests.Cloning
{
    // ---- cloning, assigning, comparing ----
    [Cloneable, Compareable]
    public class Order : Cloneable
    {
        /// <summary>
        /// Marked as primary key, so a plain Clone leaves it at 0 (K1) and records the source's
        /// value in ClonedFromID instead.
        /// </summary>
        [Clone(CloneBehaviour.PrimaryKey)] public long OrderID { get; set; }
        /// <summary>
        /// The only property Order compares on. Its Description, not its name, is the text
        /// CompareWith reports for a difference, as K3 asserts.
        /// </summary>
        [Clone(CloneBehaviour.Copy), CompareInfo, Description("Bezeichnung")] public string Name { get; set; }
        /// <summary>
        /// Excluded from comparison, so two orders that differ only here compare as 0.
        /// </summary>
        [Clone(CloneBehaviour.Copy), CompareInfo(Compare = false)] public string Note { get; set; }
        /// <summary>
        /// Receives the source key on cloning. A clone of a clone keeps the first key: the first
        /// copy has OrderID 0 and ClonedFromID 5, and cloning it again still gives 5.
        /// </summary>
        [Clone(CloneBehaviour.Copy)] public long? ClonedFromID { get; set; }
        /// <summary>
        /// Cloned element by element, so the copy's lines hold the same text but are different
        /// objects (NotSame in K1).
        /// </summary>
        [Clone(CloneBehaviour.Clone)] public List<Line> Lines { get; set; } = new List<Line>();
    }

    /// <summary>
    /// Line has no primary-key property and is only cloned or assigned here as an element of
    /// Order.Lines or Basket.Lines.
    /// </summary>
    [Cloneable] // no key at all
    public class Line : Cloneable
    {
        [Clone(CloneBehaviour.Copy)] public string Text { get; set; }
    }

    /// <summary>
    /// The key is int while ClonedFromID is long?, and the test expects TicketID 3 to arrive as 3L.
    /// </summary>
    [Cloneable] // an int key
    public class Ticket : Cloneable
    {
        [Clone(CloneBehaviour.PrimaryKey)] public int TicketID { get; set; }
        [Clone(CloneBehaviour.Copy)] public long? ClonedFromID { get; set; }
    }

    [Cloneable]
    public class Basket : Cloneable
    {
        /// <summary>
        /// With the second attribute argument set to true, K2 expects an empty source list to empty
        /// the target list on AssignTo. A null source list leaves the target's list as it was,
        /// which for a fresh clone is the initialiser's empty list.
        /// </summary>
        [Clone(CloneBehaviour.Copy, true)] public List<string> Tags { get; set; } = new List<string>();
        [Clone(CloneBehaviour.Clone, true)] public List<Line> Lines { get; set; } = new List<Line>();
    }

    /// <summary>
    /// Marked [Cloneable], but its property carries no Clone attribute, and Clone is expected to
    /// throw "Clone Attribute not defined".
    /// </summary>
    [Cloneable]
    public class Bare : Cloneable
    {
        public string Text { get; set; }
    }

    // ---- copying to a DTO and back ----
    public class Settings : IDataSettings { public long LanguageID { get; set; } }
    /// <summary>
    /// Returns one display name for language ID 2 and another for any other ID, so the Settings
    /// passed to CopyHelper pick the string that lands in CustomerDto.Country.
    /// </summary>
    public class Country : IDisplayable { public string GetDisplayName(long languageID) => languageID == 2 ? "Deutschland" : "Germany"; }
    public class Item
    {
        public long ItemID { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Defaults to true, so only items explicitly set inactive are held back by
        /// OnlyActiveAttribute.
        /// </summary>
        public bool Active { get; set; } = true;
        /// <summary>
        /// Set on write-back for entity items that have no DTO counterpart, because Customer.Items
        /// uses RemoveBehaviour.SetDeleted. K8 also sets and reads it through Cloneable.SetDeleted
        /// and GetDeleted.
        /// </summary>
        public bool Deleted { get; set; }
    }
    public class OnlyActiveAttribute : CopyFilterAttribute
    {
        /// <summary>
        /// obj is cast to Item, so this filter fits only properties whose elements are Item. An
        /// element is copied only while Active is true, which drops item 2 in K4.
        /// </summary>
        public override bool CanCopy(IDataSettings dataSettings, IDataContext dataContext, object obj) => ((Item)obj).Active;
    }
    public class Customer
    {
        [Clone(CloneBehaviour.PrimaryKey)] public long CustomerID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Skipped by CopyHelper, so the DTO's Secret stays null after FromSource.
        /// </summary>
        [Copy(CopyBehaviour.Skip)] public string Secret { get; set; }
        /// <summary>
        /// Turns the Country object into its display name for the settings' language when copying
        /// out.
        /// </summary>
        [ValueConverter(typeof(IDisplayableToStringConverter))] public Country Country { get; set; }
        /// <summary>
        /// OnlyActive filters which elements go out. On ToSource, an entity element missing from
        /// the DTO is flagged Deleted instead of removed: K5 expects item 2 to stay with Deleted
        /// true.
        /// </summary>
        [OnlyActive, Copy(Remove = RemoveBehaviour.SetDeleted)] public List<Item> Items { get; set; } = new List<Item>();
    }
    public class ItemDto
    {
        public long ItemID { get; set; }
        public string Text { get; set; }
    }
    public class CustomerDto
    {
        public long CustomerID { get; set; }
        public string Name { get; set; }
        public string Secret { get; set; }
        /// <summary>
        /// Copied only in the FromSource direction, so ToSource ignores the DTO's Country and K5
        /// expects entity.Country to stay null.
        /// </summary>
        [Direction(SyncDirection.FromSource)] public string Country { get; set; }
        public List<ItemDto> Items { get; set; } = new List<ItemDto>();
    }
    public class Shape
    {
        public long ShapeID { get; set; }
        /// <summary>
        /// The converter writes the type name of ConvertArgs.From, which is always the source side.
        /// FromSource therefore gives "Shape", ToSource leaves the entity's "Shape" in place, and a
        /// sync from a ShapeDto gives "ShapeDto".
        /// </summary>
        [ValueConverter(typeof(MyTypeToDiscriminatorConverter))] public string Kind { get; set; } = "?";
    }
    public class BlankToNullConverter : IValueConverter
    {
        /// <summary>
        /// For an empty string it returns a NullValue, which K5 expects to be written to the target
        /// as an explicit null. For any other value it returns null.
        /// </summary>
        public object Convert(object value, Type toType, ConvertArgs args) => "".Equals(value) ? new NullValue() : null;
    }
    public class NoteDto
    {
        [ValueConverter(typeof(BlankToNullConverter))] public string Name { get; set; }
    }
    public class ShapeDto
    {
        public long ShapeID { get; set; }
        public string Kind { get; set; }
    }

    // ---- syncing from an external system ----
    public class RemoteAddress { public string City { get; set; } }
    public class RemoteItem
    {
        public long RemoteItemID { get; set; }
        public string Text { get; set; }
    }
    public class RemoteCustomer
    {
        public long RemoteCustomerID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// LocalCustomer.City reaches the nested City through the two-part NameAlias on that
        /// property.
        /// </summary>
        public RemoteAddress Address { get; set; }
        public List<RemoteItem> Items { get; set; } = new List<RemoteItem>();
    }
    public class Money : INullable
    {
        public decimal? Value { get; set; }
        /// <summary>
        /// Lets a sync clear the value in place: K6 expects Execute("Price", null) to keep the same
        /// Money instance and only set Value to null.
        /// </summary>
        public void SetNull() { Value = null; }
    }
    public class LocalAddress { public string City { get; set; } }
    public class LocalItem
    {
        [Clone(CloneBehaviour.PrimaryKey)] public long LocalItemID { get; set; }
        /// <summary>
        /// Each alias names a source type and property, so this one field is filled from
        /// RemoteItemID when the source is a RemoteItem and from ItemID when it is an Item.
        /// </summary>
        [NameAliasEx("Prideren.Tests.Cloning.RemoteItem", "RemoteItemID"), NameAliasEx("Prideren.Tests.Cloning.Item", "ItemID")]
        public long External_DM_ID { get; set; }
        public string Text { get; set; }
    }
    public class LocalCustomer
    {
        [Clone(CloneBehaviour.PrimaryKey)] public long LocalCustomerID { get; set; }
        /// <summary>
        /// The remote RemoteCustomerID lands here (4 in K6).
        /// </summary>
        [NameAlias("RemoteCustomerID")] public long External_DM_ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Read from the source's Address.City.
        /// </summary>
        [NameAlias("Address", "City")] public string City { get; set; }
        /// <summary>
        /// Never synced from the remote object, so local.Address.City stays null after Execute. K6
        /// still sets it explicitly through Execute with a property path.
        /// </summary>
        [Sync(SyncBehaviour.Never)] public LocalAddress Address { get; set; } = new LocalAddress();
        /// <summary>
        /// Optional, and starts as a Money holding 3 so the test can check that the instance
        /// survives a null assignment.
        /// </summary>
        [Sync(Optional = true)] public Money Price { get; set; } = new Money { Value = 3 };
        /// <summary>
        /// Matched to remote items by External_DM_ID. K6 expects the match for 1 to keep local key
        /// 10 and take the new text, the unmatched local item 7 to disappear, and remote item 2 to
        /// arrive as a new item with key 0.
        /// </summary>
        public List<LocalItem> Items { get; set; } = new List<LocalItem>();
    }

    public class Typed
    {
        /// <summary>
        /// Holds a type name written by MyTypeToStringValueConverter. CreateInstance reads it to
        /// choose which subclass to build (K7).
        /// </summary>
        [ValueConverter(typeof(MyTypeToStringValueConverter))] public string Type { get; set; }
    }
    public class Stamp
    {
        /// <summary>
        /// Two converters sit on one property, and the test expects the matching one to be used.
        /// Bytes to string gives "#1#2", a UTC DateTime is shifted to the time zone given as
        /// parameter, and an int to string matches neither and yields null.
        /// </summary>
        [ValueConverter(typeof(ByteArrayToStringConverter))]
        [ValueConverter(typeof(ToTimezoneConverter), Parameters = new object[] { "Europe/Berlin" })]
        public object Value { get; set; }
    }

    public class CloneTests
    {
        [Fact]
        public void K1_Deep_clone()
        {
            var order = new Order { OrderID = 5, Name = "A", Lines = { new Line { Text = "x" } } };
            // IgnoreProperties leaves Name null in the copy, while the key is reset and recorded
            // in ClonedFromID.
            var copy = (Order)order.Clone(new CloneOptions { IgnoreProperties = new[] { "Name" } });
            Assert.Null(copy.Name);
            Assert.Equal(0, copy.OrderID);
            Assert.Equal(5L, copy.ClonedFromID);
            Assert.Equal("x", copy.Lines.Single().Text);
            Assert.NotSame(order.Lines[0], copy.Lines[0]);
            // a clone of a clone points at the first
            Assert.Equal(5L, ((Order)copy.Clone(new CloneOptions())).ClonedFromID);
            // Without options nothing is ignored, so Name is copied.
            Assert.Equal("A", ((Order)order.Clone()).Name);
            // PrimaryKeys = true copies the key itself instead of resetting it.
            Assert.Equal(5, ((Order)order.Clone(new CloneOptions { PrimaryKeys = true })).OrderID);
            // CloneEx, given data settings, still records the source key.
            Assert.Equal(5L, ((Order)order.CloneEx(new Settings())).ClonedFromID);
        }

        [Fact]
        public void Clone_widens_an_int_key_and_stops_on_missing_attributes()
        {
            Assert.Equal(3L, ((Ticket)new Ticket { TicketID = 3 }.Clone(new CloneOptions())).ClonedFromID);
            // Both failures throw a plain Exception, and the tests match only part of its message.
            Assert.Contains("Clone Attribute not defined", Assert.Throws<Exception>(() => new Bare().Clone()).Message);
            Assert.Contains("not cloneable", Assert.Throws<Exception>(() => new Cloneable().Clone()).Message);
        }

        [Fact]
        public void K2_Assign_in_place()
        {
            var target = new Order { OrderID = 2, Name = "keep", Note = "n" };
            // SetIfNotNull copies only non-null source values. Note is taken, Name stays because
            // the source's is null, and the target key 2 is not overwritten by the source's 1.
            new Order { OrderID = 1, Note = "new" }.AssignTo(target, behaviour: AssignBehaviour.SetIfNotNull);
            Assert.Equal(new object[] { 2L, "keep", "new" }, new object[] { target.OrderID, target.Name, target.Note });
            // The default behaviour copies nulls too, so the target's Name is cleared.
            new Order { Note = "x" }.AssignTo(target);
            Assert.Null(target.Name);
            // Clear mirrors an empty list; a null list is left alone
            var basket = new Basket { Tags = { "old" }, Lines = { new Line { Text = "old" } } };
            new Basket().AssignTo(basket);
            Assert.Empty(basket.Tags);
            Assert.Empty(basket.Lines);
            // Lines is null on the source, so the clone keeps its own initialiser's empty list.
            Assert.Empty(((Basket)new Basket { Lines = null }.Clone()).Lines);
        }

        [Fact]
        public void K3_Compare()
        {
            var a = new Order { Name = "A", Note = "x" };
            Assert.Equal(0, a.CompareWith(new Order { Name = "A", Note = "y" }, out var none)); // Note: Compare = false
            // A difference returns 1, and the out text gives the property's Description.
            Assert.Equal(1, a.CompareWith(new Order { Name = "B" }, out var text));
            Assert.Equal("Bezeichnung", text);
            // Ticket has no Compareable attribute, and CompareWith is expected to throw.
            Assert.Throws<Exception>(() => new Ticket().CompareWith(new Ticket()));
        }

        [Fact]
        public void K4_Copy_to_another_shape()
        {
            var src = new Customer
            {
                CustomerID = 9, Name = "Eva", Secret = "s", Country = new Country(),
                Items = { new Item { ItemID = 1, Text = "a" }, new Item { ItemID = 2, Text = "b", Active = false } }
            };
            // LanguageID 2 selects the matching Country name. Secret is skipped and the inactive
            // item is filtered out, leaving one item.
            var dto = (CustomerDto)new CopyHelper(src, new CustomerDto(), new Settings { LanguageID = 2 }).FromSource();
            Assert.Equal(new object[] { 9L, "Eva", null, "Deutschland" }, new object[] { dto.CustomerID, dto.Name, dto.Secret, dto.Country });
            Assert.Equal("1:a", dto.Items.Select(m => m.ItemID + ":" + m.Text).Single());
            // a property list copies the named ones and the keys
            var part = (CustomerDto)new CopyHelper(src, new CustomerDto(), new Settings()).FromSource(new[] { "Name" });
            // Naming only Name still brings the key CustomerID (9), but leaves Country null and
            // Items empty.
            Assert.Equal(new object[] { 9L, "Eva", null, 0 }, new object[] { part.CustomerID, part.Name, part.Country, part.Items.Count });
            // A trailing * on a collection name copies the collection together with its elements'
            // properties.
            var nested = (CustomerDto)new CopyHelper(src, new CustomerDto(), new Settings()).FromSource(new[] { "Items*" });
            Assert.Equal("1:a", nested.Items.Select(m => m.ItemID + ":" + m.Text).Single());
        }

        [Fact]
        public void K5_Write_back()
        {
            var entity = new Customer { CustomerID = 9, Name = "old", Items = { new Item { ItemID = 1, Text = "a" }, new Item { ItemID = 2, Text = "b" } } };
            var dto = new CustomerDto
            {
                Name = "new", Country = "Deutschland",
                Items = { new ItemDto { ItemID = 1, Text = "A" }, new ItemDto { ItemID = 3, Text = "c" } }
            };
            // ToSource returns the entity it wrote into, not a new object.
            Assert.Same(entity, new CopyHelper(entity, dto).ToSource());
            // CustomerID keeps 9 even though the DTO's is 0, and Country stays null because that
            // DTO property is copied from the source only.
            Assert.Equal(new object[] { 9L, "new", null }, new object[] { entity.CustomerID, entity.Name, entity.Country });
            Assert.Equal(new[] { "1:A:False", "2:b:True", "3:c:False" }, entity.Items.Select(m => m.ItemID + ":" + m.Text + ":" + m.Deleted));
            // a converter's explicit null is written as null; a null source list is made anew
            new CopyHelper(entity, new NoteDto { Name = "" }).ToSource();
            Assert.Null(entity.Name);
            var bare = new Customer { Items = null };
            // The entity's list is null, so ToSource creates one before adding the DTO's item.
            new CopyHelper(bare, new CustomerDto { Items = { new ItemDto { ItemID = 3, Text = "c" } } }).ToSource();
            Assert.Equal("3:c", bare.Items.Select(m => m.ItemID + ":" + m.Text).Single());
        }

        [Fact]
        public void ConvertArgs_From_is_the_source_in_every_direction()
        {
            var shape = new Shape();
            var dto = (ShapeDto)new CopyHelper(shape, new ShapeDto()).FromSource();
            Assert.Equal("Shape", dto.Kind);
            dto.Kind = "changed";
            new CopyHelper(shape, dto).ToSource();
            Assert.Equal("Shape", shape.Kind);
            var target = new Shape();
            // In a sync the source is the ShapeDto, so the converter yields that type's name
            // rather than the target's.
            new SyncHelper(new ShapeDto { Kind = "x" }, target).Execute();
            Assert.Equal("ShapeDto", target.Kind);
        }

        [Fact]
        public void K6_Sync_from_an_external_system()
        {
            var remote = new RemoteCustomer
            {
                RemoteCustomerID = 4, Name = "Eva", Address = new RemoteAddress { City = "Köln" },
                Items = { new RemoteItem { RemoteItemID = 1, Text = "a" }, new RemoteItem { RemoteItemID = 2, Text = "b" } }
            };
            var local = new LocalCustomer { Items = { new LocalItem { LocalItemID = 10, External_DM_ID = 1, Text = "old" }, new LocalItem { External_DM_ID = 7 } } };
            var h = new SyncHelper<LocalCustomer>(remote, local);
            // Handler for when the sync needs a target object that does not exist yet. It syncs
            // the source object into a fresh instance of the target type and hands it back through
            // the ref parameter.
            h.NeedForeignKey += (object s, object f, ref object t, CloneBehaviour b, Type ft, Type tt) => t = new SyncHelper(f, Activator.CreateInstance(tt)).Execute();
            // Handler for an existing source/target pair, which it syncs in place.
            h.UpdateForeignKey += (s, f, t, b, ft, tt) => new SyncHelper(f, t).Execute();
            h.Execute();
            Assert.Equal(new object[] { 4L, "Eva", "Köln", null }, new object[] { local.External_DM_ID, local.Name, local.City, local.Address.City });
            Assert.Equal(new[] { "10:1:a", "0:2:b" }, local.Items.Select(m => m.LocalItemID + ":" + m.External_DM_ID + ":" + m.Text));
            // a second run walks the alias chain again
            remote.Address.City = "Bonn";
            // Running the same helper again reads the current remote values, so the changed city
            // arrives through the alias chain.
            h.Execute();
            Assert.Equal("Bonn", local.City);
            // Setting a single target path writes it directly, even on a property marked Sync
            // Never.
            h.Execute(x => x.Address.City, "Berlin");
            Assert.Equal("Berlin", local.Address.City);
            var price = local.Price;
            // Null on an INullable property calls SetNull on the existing object instead of
            // replacing it.
            h.Execute("Price", null);
            Assert.Same(price, local.Price);
            Assert.Null(price.Value);
            // Get builds one target object from one source object, using the same alias rules as
            // Execute.
            Assert.Equal("5:e", h.Get<LocalItem>(new RemoteItem { RemoteItemID = 5, Text = "e" }) is LocalItem i ? i.External_DM_ID + ":" + i.Text : null);
            // Converters registered on the helper apply in Get, turning the two bytes into "#1#2".
            Assert.Equal("#1#2", new SyncHelper(remote, local) { Converters = { typeof(ByteArrayToStringConverter) } }.Get(new byte[] { 1, 2 }, typeof(string)));
        }

        [Fact]
        public void K7_Value_converters()
        {
            var pi = typeof(Stamp).GetProperty("Value");
            Assert.Equal("#1#2", ValueConverterManager.Convert(new byte[] { 1, 2 }, typeof(string), new ConvertArgs(), pi));
            // In summer the given zone is two hours ahead of UTC, so 12:00 UTC becomes 14:00.
            // DateTime equality ignores Kind, so the unspecified-kind expected value matches.
            Assert.Equal(new DateTime(2024, 7, 1, 14, 0, 0),
                ValueConverterManager.Convert(new DateTime(2024, 7, 1, 12, 0, 0, DateTimeKind.Utc), typeof(DateTime), new ConvertArgs(), pi));
            // An int to string fits neither converter on the property, so the result is null.
            Assert.Null(ValueConverterManager.Convert(5, typeof(string), new ConvertArgs(), pi));
            // Passing a converter type instead of a property selects that converter directly.
            Assert.Equal(new List<byte> { 1, 2 }, ValueConverterManager.Convert(new byte[] { 1, 2 }, typeof(List<byte>), new ConvertArgs(), typeof(ByteArrayToByteListConverter)));
            // The same converter also works in reverse, from string back to bytes.
            Assert.Equal(new byte[] { 1, 2 }, ValueConverterManager.Convert("#1#2", typeof(byte[]), new ConvertArgs(), typeof(ByteArrayToStringConverter)));
            var args = new ConvertArgs { From = new Order() };
            // Gives the full type name of args.From.
            Assert.Equal("Prideren.Tests.Cloning.Order", ValueConverterManager.Convert("", typeof(string), args, typeof(MyTypeToNameValueConverter)));
            var typeName = (string)ValueConverterManager.Convert("", typeof(string), args, typeof(MyTypeToStringValueConverter));
            // The string written by the converter is enough for CreateInstance to build an Order
            // when asked for a Cloneable. A Typed with no type name yields a plain Cloneable.
            Assert.IsType<Order>(ValueConverterManager.CreateInstance(typeof(Cloneable), new Typed { Type = typeName }));
            Assert.IsType<Cloneable>(ValueConverterManager.CreateInstance(typeof(Cloneable), new Typed()));
        }

        [Fact]
        public void K8_ID_and_flag_conventions()
        {
            var order = new Order { OrderID = 7 };
            // GetID and SetID go through the property marked PrimaryKey, whatever its name.
            Assert.Equal(7L, Cloneable.GetID(order));
            Cloneable.SetID(order, 8L);
            Assert.Equal(8, order.OrderID);
            var item = new Item();
            Cloneable.SetDeleted(item, true);
            Assert.True(Cloneable.GetDeleted(item));
            // The second argument is the result used when the type has no Deleted property.
            // Without it, the call is expected to throw.
            Assert.False(Cloneable.GetDeleted(order, false));
            Assert.Throws<Exception>(() => Cloneable.GetDeleted(order));
            Assert.Equal(1L, Cloneable.GetExternal_DM_ID(new LocalItem { External_DM_ID = 1 }));
            // Order has no External_DM_ID property, so this call is expected to throw.
            Assert.Throws<Exception>(() => Cloneable.GetExternal_DM_ID(order));
            // an Entity Framework proxy stands for its base type
            var module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Proxies"), AssemblyBuilderAccess.Run).DefineDynamicModule("Proxies");
            var proxyType = module.DefineType("System.Data.Entity.DynamicProxies.Order_1", TypeAttributes.Public, typeof(Order)).CreateType();
            var proxy = (Order)Activator.CreateInstance(proxyType);
            proxy.Name = "p";
            // The proxy reports its base type, and Clone and CompareWith treat it as a plain
            // Order.
            Assert.Equal(typeof(Order), proxy.GetTypeNoProxy());
            Assert.Equal("p", Assert.IsType<Order>(proxy.Clone()).Name);
            Assert.Equal(0, proxy.CompareWith(new Order { Name = "p" }));
        }
    }
}
