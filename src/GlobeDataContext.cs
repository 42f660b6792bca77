/*
 * Entity Framework Core context over the Globe tables, read through SQLite with lazy-loading
 * proxies, plus the plain classes those tables map to. Every entity maps to a table named exactly
 * after its class, so Group reads a table whose name SQL must quote. Two raw queries step once
 * down or up ElementRelation from an element. They keep only elements of the given type code for
 * which the user has an ElementAccess row. OnModelCreating also teaches the query translator
 * String.Compare with a case flag, so such comparisons run inside the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Storage;

namespace Navigator.Brivetia.Services.SensorFunctions
{
    /// <summary>
    /// Globe database: cars, their properties, groups, routes and zones. A SQLite file made from
    /// Globe.sql stands in for the SQL Server database; navigations load lazily.
    /// </summary>
    public class GlobeDataContext : DbContext
    {
        #region Constructors (1)

        /// <summary>
        /// A null connection throws ArgumentNullException before any options are built; lazy
        /// loading relies on the virtual navigation properties of the entity classes below.
        /// </summary>
        public GlobeDataContext(string connection)
            : base(new DbContextOptionsBuilder().UseLazyLoadingProxies().UseSqlite(connection ?? throw new ArgumentNullException("connection")).Options)
        {
        }

        #endregion Constructors

        #region Properties (5)

        public DbSet<Car> Cars { get; set; }
        public DbSet<ValueElementProperty> ValueElementProperties { get; set; }
        public DbSet<Area> Areas { get; set; }
        public DbSet<Route> Routes { get; set; }
        public DbSet<Group> Groups { get; set; }

        #endregion Properties

        #region Methods (3)

        /// <summary>
        /// Elements related below ElementID whose type code is Code and that UserName may access.
        /// </summary>
        public List<Access_SelectRelationEntitiesByCodeResult> Access_SelectRelationEntitiesByCode(string UserName, string Code, int ElementID)
        {
            // The interpolated string reaches SqlQuery as a FormattableString, so each value
            // becomes a parameter. The column alias must equal the property name EnableElement_ID
            // for rows to map. A user with no matching access rows gets an empty list.
            return Database.SqlQuery<Access_SelectRelationEntitiesByCodeResult>(
                $@"SELECT e.Element_ID AS EnableElement_ID FROM ElementRelation r
                   JOIN Element e ON e.Element_ID = r.Child_ID
                   JOIN ElementAccess a ON a.Element_ID = e.Element_ID
                   WHERE r.Parent_ID = {ElementID} AND e.ElementType_Code = {Code} AND a.User_Name = {UserName}").ToList();
        }

        /// <summary>
        /// Elements related above ElementID whose type code is Code and that UserName may access.
        /// </summary>
        public List<Access_SelectRelationParentsByCodeResult> Access_SelectRelationParentsByCode(string UserName, string Code, int ElementID)
        {
            // Mirror of the method above with the relation reversed: ElementID is the child, and
            // the parents of the given type are returned.
            return Database.SqlQuery<Access_SelectRelationParentsByCodeResult>(
                $@"SELECT e.Element_ID AS EnableElement_ID FROM ElementRelation r
                   JOIN Element e ON e.Element_ID = r.Parent_ID
                   JOIN ElementAccess a ON a.Element_ID = e.Element_ID
                   WHERE r.Child_ID = {ElementID} AND e.ElementType_Code = {Code} AND a.User_Name = {UserName}").ToList();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Covers every entity type in the model, so any new DbSet or navigation target also
            // gets its bare class name as its table name.
            foreach (IMutableEntityType theType in modelBuilder.Model.GetEntityTypes())
                theType.SetTableName(theType.ClrType.Name);
            // String.Compare(a, b, ignoreCase) is matched in the database: -1, 0 or 1 as in .NET.
            modelBuilder.HasDbFunction(typeof(string).GetMethod("Compare", new[] { typeof(string), typeof(string), typeof(bool) }))
                .HasTranslation(args =>
                {
                    // Only a literal false for ignoreCase selects BINARY; true or any non-constant
                    // argument compares with NOCASE.
                    string collation = args[2] is SqlConstantExpression c && Equals(c.Value, false) ? "BINARY" : "NOCASE";
                    IntTypeMapping intType = new IntTypeMapping("INTEGER");
                    BoolTypeMapping boolType = new BoolTypeMapping("INTEGER");
                    SqlExpression left = new CollateExpression(args[0], collation);
                    // Builds CASE WHEN a = b THEN 0 WHEN a < b THEN -1 ELSE 1 END with the
                    // collation on the left operand. For example, Compare("abc", "ABD", true)
                    // under NOCASE finds abc below abd and gives -1.
                    return new CaseExpression(new[]
                        {
                            new CaseWhenClause(new SqlBinaryExpression(System.Linq.Expressions.ExpressionType.Equal, left, args[1], typeof(bool), boolType), new SqlConstantExpression(0, intType)),
                            new CaseWhenClause(new SqlBinaryExpression(System.Linq.Expressions.ExpressionType.LessThan, left, args[1], typeof(bool), boolType), new SqlConstantExpression(-1, intType))
                        },
                        new SqlConstantExpression(1, intType));
                });
        }

        #endregion Methods
    }

    public class Car
    {
        [Key]
        public int Car_ID { get; set; }
        public int Element_ID { get; set; }
        public string Car_GarageNumber { get; set; }
        public int? Car_SourceNumber { get; set; }
        public string Car_Marka { get; set; }
        public string Car_RegCode { get; set; }
        public int? Car_SensorEngine { get; set; }
        public int? Car_SensorFuel { get; set; }
    }

    public class AppProperty
    {
        [Key]
        public int AppProperty_ID { get; set; }
        public string AppProperty_Code { get; set; }
    }

    public class ValueElementProperty
    {
        [Key]
        public int ValueElementProperty_ID { get; set; }
        public int Element_ID { get; set; }
        public int AppProperty_ID { get; set; }
        public string ValueElementProperty_Value { get; set; }
        /// <summary>
        /// The row holds the value, such as D/INP1, that element Element_ID has for the property
        /// AppProperty_ID points to.
        /// </summary>
        [ForeignKey("AppProperty_ID")]
        public virtual AppProperty AppProperty { get; set; }
    }

    public class Element
    {
        [Key]
        public int Element_ID { get; set; }
        public string Element_Code { get; set; }
        public string Element_Name { get; set; }
    }

    public class Area
    {
        [Key]
        public int Area_ID { get; set; }
        public int Element_ID { get; set; }
        /// <summary>
        /// Width and geometry may be NULL; AreaEnvironment reads a NULL pair as width 10 and
        /// geometry 1.
        /// </summary>
        public decimal? Area_Width { get; set; }
        public int? Area_Geometry { get; set; }
        [ForeignKey("Element_ID")]
        public virtual Element Element { get; set; }
        /// <summary>
        /// On a collection the attribute names the foreign key on BorderPoint, so an area's points
        /// are the rows carrying its Area_ID.
        /// </summary>
        [ForeignKey("Area_ID")]
        public virtual ICollection<BorderPoint> BorderPoints { get; set; }
    }

    public class BorderPoint
    {
        [Key]
        public int BorderPoint_ID { get; set; }
        public int Area_ID { get; set; }
        public int BorderPoint_Order { get; set; }
        public decimal? BorderPoint_X { get; set; }
        public decimal? BorderPoint_Y { get; set; }
    }

    public class Route
    {
        [Key]
        public int Route_ID { get; set; }
        public int Element_ID { get; set; }
    }

    public class Group
    {
        [Key]
        public int Group_ID { get; set; }
        public int Element_ID { get; set; }
    }

    public class Access_SelectRelationEntitiesByCodeResult
    {
        public int? EnableElement_ID { get; set; }
    }

    public class Access_SelectRelationParentsByCodeResult
    {
        public int? EnableElement_ID { get; set; }
    }
}
