#pragma warning disable 1591

using System;
using System.Data;

namespace JalvaTec.Core.Globalization.Manager {

    /// <summary>
    /// Typed DataSet of one culture's resources: the Resources table (always Tables[0]) and one
    /// culture table per resource type, each row bound to its Resources row by ResourceID.
    /// </summary>
    [Serializable]
    public partial class ResourcesCultureDataset : DataSet {

        public ResourcesCultureDataset() {
            this.DataSetName = "ResourcesCultureDataset";
            this.Tables.Add(new ResourcesDataTable());
            this.Tables.Add(new ResourceCultureConceptDataTable());
            this.Tables.Add(new ResourceCultureStringDataTable());
            this.Tables.Add(new ResourceCultureEventDataTable());
            foreach (DataTable child in new DataTable[] { this.Tables[1], this.Tables[2], this.Tables[3] }) {
                this.Relations.Add("FK_Resources_" + child.TableName, this.Tables[0].Columns["ResourceID"], child.Columns["ResourceID"]);
            }
            this.InitVars();
        }

        public ResourcesDataTable Resources { get; private set; }

        public ResourceCultureConceptDataTable ResourceCultureConcept { get; private set; }

        public ResourceCultureStringDataTable ResourceCultureString { get; private set; }

        public ResourceCultureEventDataTable ResourceCultureEvent { get; private set; }

        private void InitVars() {
            this.Resources = (ResourcesDataTable)this.Tables["Resources"];
            this.ResourceCultureConcept = (ResourceCultureConceptDataTable)this.Tables["ResourceCultureConcept"];
            this.ResourceCultureString = (ResourceCultureStringDataTable)this.Tables["ResourceCultureString"];
            this.ResourceCultureEvent = (ResourceCultureEventDataTable)this.Tables["ResourceCultureEvent"];
        }

        public override DataSet Clone() {
            ResourcesCultureDataset clone = (ResourcesCultureDataset)base.Clone();
            clone.InitVars();
            return clone;
        }

        /// <summary>Null when nothing was added, changed or deleted.</summary>
        public new ResourcesCultureDataset GetChanges() {
            return (ResourcesCultureDataset)base.GetChanges();
        }

        /// <summary>Base of the typed tables: creates their typed rows and clones as its own type.</summary>
        public abstract class TypedDataTable<TRow> : DataTable where TRow : DataRow {

            protected TypedDataTable(string tableName, params object[] columns) : base(tableName) {
                this.Columns.Add("ResourceID", typeof(int));
                for (int i = 0; i < columns.Length; i += 2) {
                    this.Columns.Add((string)columns[i], (Type)columns[i + 1]);
                }
                this.PrimaryKey = new DataColumn[] { this.Columns["ResourceID"] };
            }

            protected override Type GetRowType() {
                return typeof(TRow);
            }

            protected override DataTable CreateInstance() {
                return (DataTable)Activator.CreateInstance(this.GetType());
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return (DataRow)Activator.CreateInstance(typeof(TRow), builder);
            }

            public TRow this[int index] {
                get { return (TRow)this.Rows[index]; }
            }
        }

        /// <summary>Base of the typed culture rows: the Resources row they translate.</summary>
        public abstract class ResourceCultureRow : DataRow {

            protected ResourceCultureRow(DataRowBuilder builder) : base(builder) {
            }

            public int ResourceID {
                get { return (int)this["ResourceID"]; }
                set { this["ResourceID"] = value; }
            }

            /// <summary>A deleted row reaches its parent through its original values.</summary>
            public ResourcesRow ResourcesRow {
                get { return (ResourcesRow)this.GetParentRow("FK_Resources_" + this.Table.TableName, this.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default); }
            }
        }

        public class ResourcesDataTable : TypedDataTable<ResourcesRow> {
            public ResourcesDataTable() : base("Resources", "ResourceKey", typeof(string), "ResourceType", typeof(short)) {
            }
        }

        public class ResourcesRow : DataRow {

            public ResourcesRow(DataRowBuilder builder) : base(builder) {
            }

            /// <summary>A deleted row gives its original ID (the one to remove).</summary>
            public int ResourceID {
                get { return (int)this["ResourceID", this.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default]; }
                set { this["ResourceID"] = value; }
            }

            public string ResourceKey {
                get { return (string)this["ResourceKey"]; }
                set { this["ResourceKey"] = value; }
            }

            public short ResourceType {
                get { return (short)this["ResourceType"]; }
                set { this["ResourceType"] = value; }
            }
        }

        public class ResourceCultureConceptDataTable : TypedDataTable<ResourceCultureConceptRow> {
            public ResourceCultureConceptDataTable() : base("ResourceCultureConcept", "ShortName", typeof(string), "ShortNamePlural", typeof(string),
                "FullName", typeof(string), "FullNamePlural", typeof(string), "Explanation", typeof(string)) {
            }

            public ResourceCultureConceptRow FindByResourceID(int resourceID) {
                return (ResourceCultureConceptRow)this.Rows.Find(resourceID);
            }
        }

        public class ResourceCultureConceptRow : ResourceCultureRow {

            public ResourceCultureConceptRow(DataRowBuilder builder) : base(builder) {
            }

            public string ShortName {
                get { return (string)this["ShortName"]; }
                set { this["ShortName"] = value; }
            }

            public string ShortNamePlural {
                get { return (string)this["ShortNamePlural"]; }
                set { this["ShortNamePlural"] = value; }
            }

            public string FullName {
                get { return (string)this["FullName"]; }
                set { this["FullName"] = value; }
            }

            public string FullNamePlural {
                get { return (string)this["FullNamePlural"]; }
                set { this["FullNamePlural"] = value; }
            }

            public string Explanation {
                get { return (string)this["Explanation"]; }
                set { this["Explanation"] = value; }
            }
        }

        public class ResourceCultureStringDataTable : TypedDataTable<ResourceCultureStringRow> {
            public ResourceCultureStringDataTable() : base("ResourceCultureString", "StringText", typeof(string)) {
            }

            public ResourceCultureStringRow FindByResourceID(int resourceID) {
                return (ResourceCultureStringRow)this.Rows.Find(resourceID);
            }
        }

        public class ResourceCultureStringRow : ResourceCultureRow {

            public ResourceCultureStringRow(DataRowBuilder builder) : base(builder) {
            }

            public string StringText {
                get { return (string)this["StringText"]; }
                set { this["StringText"] = value; }
            }
        }

        public class ResourceCultureEventDataTable : TypedDataTable<ResourceCultureEventRow> {
            public ResourceCultureEventDataTable() : base("ResourceCultureEvent", "EventNumber", typeof(int), "EventMessage", typeof(string),
                "EventHelpLink", typeof(string), "EventEntryType", typeof(int), "EventLevel", typeof(byte)) {
            }

            public ResourceCultureEventRow FindByResourceID(int resourceID) {
                return (ResourceCultureEventRow)this.Rows.Find(resourceID);
            }
        }

        public class ResourceCultureEventRow : ResourceCultureRow {

            public ResourceCultureEventRow(DataRowBuilder builder) : base(builder) {
            }

            public int EventNumber {
                get { return (int)this["EventNumber"]; }
                set { this["EventNumber"] = value; }
            }

            public string EventMessage {
                get { return (string)this["EventMessage"]; }
                set { this["EventMessage"] = value; }
            }

            public string EventHelpLink {
                get { return (string)this["EventHelpLink"]; }
                set { this["EventHelpLink"] = value; }
            }

            public int EventEntryType {
                get { return (int)this["EventEntryType"]; }
                set { this["EventEntryType"] = value; }
            }

            public byte EventLevel {
                get { return (byte)this["EventLevel"]; }
                set { this["EventLevel"] = value; }
            }
        }
    }
}
