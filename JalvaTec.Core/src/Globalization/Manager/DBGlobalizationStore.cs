/*
 * Stores and loads globalized resources in a database. Every call goes through the one
 * DataBaseProvider created by the constructor and runs a stored procedure or query via
 * DataBaseHelper. RetrieveResources fills a ResourcesCultureDataset with resources and their
 * concept, string and event texts for one culture. UpdateResources sends that dataset's pending
 * changes back, always settling the parent resource through UpdateResourcesDataBase before writing
 * a child's culture text. The remaining methods set single translations, register cultures, move
 * resources between namespaces or read views and exports, and Dispose releases the provider's
 * connection.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;

using JalvaTec.Core.DataAccess;
using JalvaTec.Core.Globalization.Manager;
using System.Diagnostics;
using JalvaTec.Core.Logs;
using System.Windows.Forms;


namespace JalvaTec.Core.Globalization.Manager
{
		/// <summary>
		/// An IGlobalizationStore kept in a database. It is also IDisposable because it holds the
		/// provider's connection until Dispose.
		/// </summary>
		public class DBGlobalizationStore : IGlobalizationStore, IDisposable
		{
			/// <summary>
			/// Created once in a constructor and shared by every method. Dispose releases its
			/// Connection.
			/// </summary>
			private DataBaseProvider _dbProvider;

				/// <summary>
				/// Builds the provider from an explicit provider type and connection string.
				/// </summary>
				public DBGlobalizationStore(DataBaseProviders providerType, String connectionString)
				{
						this._dbProvider = DataBaseProvider.CreateProvider(providerType, connectionString);
				}

				/// <summary>
				/// Builds the provider from the type and connection string that the attribute
				/// supplies.
				/// </summary>
				public DBGlobalizationStore(ConnectionAttribute conAttribute)
				{
						this._dbProvider = DataBaseProvider.CreateProvider( conAttribute.ProviderType, conAttribute.GetConnectionString() );
				}

				/// <summary>
				/// Saves the pending changes of one culture's dataset. Concept, string and event
				/// rows are handled in that order. For each row, the parent resource is inserted or
				/// removed first and then the culture text is written. A failure is shown to the
				/// user and skipped, so the remaining rows are still tried.
				/// </summary>
				public void UpdateResources(ResourcesCultureDataset resources, CultureInfo culture, int namespaceID, String namespacesList)
				{
						// GetChanges returns a separate dataset holding only added, modified and
						// deleted rows. Writes made to it below do not reach resources.
						ResourcesCultureDataset changes = (ResourcesCultureDataset)resources.GetChanges();
						// ResourceIDs of the rows that could not be saved: they stay pending below.
						List<int> failedResourceIDs = new List<int>();

						// Null when nothing was added, changed or deleted: there is nothing to save.
						if (changes == null)
						{
								return;
						}

						// Each child row reaches its parent through ResourcesRow, so the parent's
						// state decides whether a resource is inserted or removed before the
						// child's text is written.
						foreach (ResourcesCultureDataset.ResourceCultureConceptRow cRow in changes.ResourceCultureConcept.Rows)
						{
								try
								{
										// Returns the new ResourceID when the parent row was
										// Added, the procedure's result when it was Deleted, and
										// -1 for any other state.
										int updatedResourceID = this.UpdateResourcesDataBase(cRow.ResourcesRow, namespaceID, namespacesList);

										// A deleted row's resource was just removed with its culture texts: nothing
										// is left to write for it.
										if (cRow.RowState == DataRowState.Deleted)
										{
												continue;
										}

										// A value other than -1 means the parent row was inserted.
										// That value is copied onto the Resources row with the same
										// key in the change set.
										if (updatedResourceID != -1)
										{
												// The key's quotes are doubled for the filter
												// expression, so the key User's becomes 'User''s'.
												// The first Resources row matching that key receives
												// the new ID.
												changes.Resources.Select("ResourceKey = '" + cRow.ResourcesRow.ResourceKey.Replace("'", "''") + "'")[0]["ResourceID"] = updatedResourceID;
										}
										else if (cRow.RowState == DataRowState.Modified)
										{
												// The parent is unchanged, but the text row was
												// edited, so the resource is reassigned to
												// namespaceID and namespacesList.
												DataBaseParameters param = new DataBaseParameters( this._dbProvider );
												param.Add( "ResourceID", cRow.ResourceID );
												param.Add( "NamespaceID", namespaceID );
												param.Add( "NamespacesList", namespacesList );

												DataBaseHelper.ExecuteNonQuery( this._dbProvider, "proc_Resources_NamespaceUpdate", param );
										}

										// Culture text is written when the child row itself was
										// added or modified, or when its parent resource was just
										// inserted.
										if (cRow.RowState == DataRowState.Modified || cRow.RowState == DataRowState.Added || updatedResourceID != -1)
										{

												DataBaseParameters param = new DataBaseParameters( this._dbProvider );
												param.Add( "ResourceID", cRow.ResourceID );
												param.Add( "CultureID", culture.LCID );
												param.Add( "ShortName", cRow.ShortName );
												param.Add( "ShortNamePlural", cRow.ShortNamePlural );
												param.Add( "FullName", cRow.FullName );
												param.Add( "FullNamePlural", cRow.FullNamePlural );
												param.Add( "Explanation", cRow.Explanation );

												DataBaseHelper.ExecuteNonQuery( this._dbProvider, "proc_ResourceCultureConcept_Update", param );
										}
								}
								catch (Exception e)
								{
										// The parent's ResourceID is recorded so that the loop at
										// the end leaves every row of that resource pending.
										failedResourceIDs.Add(cRow.ResourcesRow.ResourceID);
										MessageBox.Show(e.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
						}

						// Same steps as the concept loop, for the single-text string rows.
						foreach (ResourcesCultureDataset.ResourceCultureStringRow sRow in changes.ResourceCultureString.Rows)
						{
								try
								{
										int updatedResourceID = UpdateResourcesDataBase(sRow.ResourcesRow, namespaceID, namespacesList);

										// A deleted row's resource was just removed with its culture texts: nothing
										// is left to write for it.
										if (sRow.RowState == DataRowState.Deleted)
										{
												continue;
										}

										if (updatedResourceID != -1)
										{
												changes.Resources.Select("ResourceKey = '" + sRow.ResourcesRow.ResourceKey.Replace("'", "''") + "'")[0]["ResourceID"] = updatedResourceID;
										}
										else if (sRow.RowState == DataRowState.Modified)
										{
												DataBaseParameters param = new DataBaseParameters( this._dbProvider );
												param.Add( "ResourceID", sRow.ResourceID );
												param.Add( "NamespaceID", namespaceID );
												param.Add( "NamespacesList", namespacesList );

												DataBaseHelper.ExecuteNonQuery( this._dbProvider, "proc_Resources_NamespaceUpdate", param );
										}

										// An Added child of an existing parent gets its text
										// written without a namespace update, because only
										// Modified rows reach that branch.
										if (sRow.RowState == DataRowState.Modified || sRow.RowState == DataRowState.Added || updatedResourceID != -1)
										{
												DataBaseParameters param = new DataBaseParameters( this._dbProvider );
												param.Add( "ResourceID", sRow.ResourceID );
												param.Add( "CultureID", culture.LCID );
												param.Add( "StringText", sRow.StringText );

												DataBaseHelper.ExecuteNonQuery( this._dbProvider, "proc_ResourceCultureString_Update", param );
										}
								}
								catch (Exception e)
								{
										failedResourceIDs.Add(sRow.ResourcesRow.ResourceID);
										MessageBox.Show(e.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
						}

						// Same steps again, for event rows, which carry number, message, help
						// link, entry type and level.
						foreach (ResourcesCultureDataset.ResourceCultureEventRow eRow in changes.ResourceCultureEvent.Rows)
						{
								try
								{
										int updatedResourceID = this.UpdateResourcesDataBase( eRow.ResourcesRow, namespaceID, namespacesList);

										// A deleted row's resource was just removed with its culture texts: nothing
										// is left to write for it.
										if (eRow.RowState == DataRowState.Deleted)
										{
												continue;
										}

										if (updatedResourceID != -1)
										{
												changes.Resources.Select("ResourceKey = '" + eRow.ResourcesRow.ResourceKey.Replace("'", "''") + "'")[0]["ResourceID"] = updatedResourceID;
										}
										else if (eRow.RowState == DataRowState.Modified)
										{
												DataBaseParameters param = new DataBaseParameters( this._dbProvider );
												param.Add( "ResourceID", eRow.ResourceID );
												param.Add( "NamespaceID", namespaceID );
												param.Add( "NamespacesList", namespacesList );

												DataBaseHelper.ExecuteNonQuery( this._dbProvider, "proc_Resources_NamespaceUpdate", param );
										}
										if (eRow.RowState == DataRowState.Modified || eRow.RowState == DataRowState.Added || updatedResourceID != -1)
										{
												DataBaseParameters param = new DataBaseParameters( this._dbProvider );
												param.Add( "ResourceID", eRow.ResourceID );
												param.Add( "CultureID", culture.LCID );
												param.Add( "EventNumber", eRow.EventNumber );
												param.Add( "EventMessage", eRow.EventMessage );
												param.Add( "EventHelpLink", eRow.EventHelpLink );
												param.Add( "EventEntryType", eRow.EventEntryType );
												param.Add( "EventLevel", eRow.EventLevel );

												DataBaseHelper.ExecuteNonQuery( this._dbProvider, "proc_ResourceCultureEvent_Update", param );
										}
								}
								catch (Exception e)
								{
										failedResourceIDs.Add(eRow.ResourcesRow.ResourceID);
										MessageBox.Show(e.Message, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
						}

						// The rows of the original dataset are marked unchanged here, except those
						// whose save failed above: a following save sends them again.
						foreach (DataTable table in resources.Tables)
						{
								// Select returns an array, so AcceptChanges removing a deleted row
								// from the table does not disturb this loop.
								foreach (DataRow row in table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted))
								{
										// A deleted row has no Current version to read, so its
										// ResourceID comes from the Original version.
										if (!failedResourceIDs.Contains((int)row["ResourceID", row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]))
										{
												row.AcceptChanges();
										}
								}
						}
				}

				/// <summary>
				/// Returns the export procedure's whole DataSet. Each enum is passed as the number
				/// GetHashCode returns, which for an enum backed by Int32 equals its value.
				/// </summary>
				public DataSet RetrieveResourcesTranslation(ResourceType resourceType, CultureInfo culture, ResourceStatus resourceStatus, String namespaceName)
				{
						DataBaseParameters param = new DataBaseParameters( this._dbProvider );
						param.Add( "CultureID", culture.LCID );
						param.Add( "ResourceType", resourceType.GetHashCode() );
						param.Add( "ResourceStatus", resourceStatus.GetHashCode() );
						param.Add( "NamespaceName", namespaceName );

						return DataBaseHelper.ExecuteDataSet( this._dbProvider, "proc_Export_ResourcesCulture", param );
				}

				/// <summary>
				/// Sends culture ID, name and description to proc_Culture_SET and returns its
				/// scalar result as an Int32.
				/// </summary>
				public Int32 SetCulture(Int32 cultureID, String cultureInfo, String cultureDescription)
				{
						DataBaseParameters param = new DataBaseParameters( this._dbProvider );
						param.Add( "CultureID", cultureID );
						param.Add( "CultureInfo", cultureInfo );
						param.Add( "Description", cultureDescription );

						return Convert.ToInt32( DataBaseHelper.ExecuteScalar( this._dbProvider, "proc_Culture_SET", param ) );
				}

				/// <summary>
				/// Sends the neutral and translated value of each concept field, as pairs, for one
				/// resource and culture. The procedure's scalar result is returned as a Boolean.
				/// </summary>
				public Boolean UpdateConceptCulture(Int32 cultureID, Int32 resourceID, String shortNameNeutral, String shortNameTranslated, String shortNamePluralNeutral, String shortNamePluralTranslated, String fullNameNeutral, String fullNameTranslated, String fullNamePluralNeutral, String fullNamePluralTranslated, String explanationNeutral, String explanationTranslated)
				{
						DataBaseParameters param = new DataBaseParameters( this._dbProvider );
						param.Add( "CultureID", cultureID );
						param.Add( "ResourceID", resourceID );
						param.Add( "ShortNameNeutral", shortNameNeutral );
						param.Add( "ShortNameTranslated", shortNameTranslated );
						param.Add( "ShortNamePluralNeutral", shortNamePluralNeutral );
						param.Add( "ShortNamePluralTranslated", shortNamePluralTranslated );
						param.Add( "FullNameNeutral", fullNameNeutral );
						param.Add( "FullNameTranslated", fullNameTranslated );
						param.Add( "FullNamePluralNeutral", fullNamePluralNeutral );
						param.Add( "FullNamePluralTranslated", fullNamePluralTranslated );
						param.Add( "ExplanationNeutral", explanationNeutral );
						param.Add( "ExplanationTranslated", explanationTranslated );
						
						return Convert.ToBoolean( DataBaseHelper.ExecuteScalar( this._dbProvider, "proc_ResourceCultureConcept_SET", param ) );
				}

				/// <summary>
				/// Same as the concept version, for a single string text pair.
				/// </summary>
				public Boolean UpdateStringCulture(Int32 cultureID, Int32 resourceID, String stringTextNeutral, String stringTextTranslated)
				{
						DataBaseParameters param = new DataBaseParameters( this._dbProvider );
						param.Add( "CultureID", cultureID );
						param.Add( "ResourceID", resourceID );
						param.Add( "StringTextNeutral", stringTextNeutral );
						param.Add( "StringTextTranslated", stringTextTranslated );

						return Convert.ToBoolean( DataBaseHelper.ExecuteScalar( this._dbProvider, "proc_ResourceCultureString_SET", param ) );
				}

				/// <summary>
				/// Passes eventNumber -1, so the overload below leaves out entry type, level,
				/// number and help link and sends only the message pair.
				/// </summary>
				public Boolean UpdateEventCulture(Int32 cultureID, Int32 resourceID, String eventMessageNeutral, String eventMessageTranslated)
				{
						return this.UpdateEventCulture( cultureID, resourceID, eventMessageNeutral, eventMessageTranslated, EventLogEntryType.Information, LogLevel.Core, -1, String.Empty );
				}

				public Boolean UpdateEventCulture(Int32 cultureID, Int32 resourceID, String eventMessageNeutral, String eventMessageTranslated, EventLogEntryType eventEntryType, LogLevel eventLevel, Int32 eventNumber, String eventHelpLink)
				{
						DataBaseParameters param = new DataBaseParameters( this._dbProvider );
						param.Add( "CultureID", cultureID );
						param.Add( "ResourceID", resourceID );
						param.Add( "EventMessageNeutral", eventMessageNeutral );
						param.Add( "EventMessageTranslated", eventMessageTranslated );

						// -1 means "message only". With any other number, all four event
						// attributes are sent. For example, 1001 sends the given entry type,
						// level, number and help link.
						if( eventNumber != -1 )
						{
								param.Add( "EventEntryType", eventEntryType.GetHashCode() );
								param.Add( "EventLevel", eventLevel.GetHashCode() );
								param.Add( "EventNumber", eventNumber );
								param.Add( "EventHelpLink", eventHelpLink );
						}

						return Convert.ToBoolean( DataBaseHelper.ExecuteScalar( this._dbProvider, "proc_ResourceCultureEvent_SET", param ) );
				}

		    /// <summary>
		    /// Fills the four tables of a new dataset for one culture and namespace. Each call gets
		    /// its own DataBaseParameters, all built from the same two values.
		    /// </summary>
		    public ResourcesCultureDataset RetrieveResources(CultureInfo culture, String namespaceName)
				{
						ResourcesCultureDataset resources = new ResourcesCultureDataset();

						Dictionary<String, Object> param = new Dictionary<string, object>();
						param.Add("CultureID", culture.LCID);
						param.Add("NamespaceName", namespaceName);

						DataBaseParameters resourcesParams = new DataBaseParameters( this._dbProvider, param );
						DataBaseParameters conceptParams = new DataBaseParameters( this._dbProvider, param );
						DataBaseParameters eventParams = new DataBaseParameters( this._dbProvider, param );
						DataBaseParameters stringParams = new DataBaseParameters( this._dbProvider, param );

						// Resources is filled first, so the child rows loaded next have parent
						// rows for their ResourcesRow lookups.
						DataBaseHelper.ExecuteDataTable( this._dbProvider, CommandType.StoredProcedure, "proc_Resources_Retrieve", resourcesParams, resources.Resources );
						DataBaseHelper.ExecuteDataTable( this._dbProvider, CommandType.StoredProcedure, "proc_ResourceCultureConcept_Retrieve", conceptParams, resources.ResourceCultureConcept );
						DataBaseHelper.ExecuteDataTable( this._dbProvider, CommandType.StoredProcedure, "proc_ResourceCultureEvent_Retrieve", eventParams, resources.ResourceCultureEvent );
						DataBaseHelper.ExecuteDataTable( this._dbProvider, CommandType.StoredProcedure, "proc_ResourceCultureString_Retrieve", stringParams, resources.ResourceCultureString );

						return resources;
				}

				public DataTable RetrieveResourcesNeutralJoin(CultureInfo cultureNeutral, String namespaceName, Boolean isTranslation)
				{
						String queryText = String.Empty;
						// A null name becomes empty and quotes are doubled before the name goes
						// into the text. An empty name gives LIKE '%', which matches every
						// non-null namespace name.
						String safeNamespaceName = (namespaceName ?? String.Empty).Replace("'", "''");
						// The flag picks the view: translation rows or string preview rows. Both
						// are ordered by ResourceID.
						if (isTranslation)
						{
								// The trailing % matches by prefix. For example, App.Forms also
								// matches App.Forms.Main.
								queryText = "SELECT * FROM View_Resources_Translation WHERE NamespaceName LIKE '" + safeNamespaceName + "%' ORDER BY ResourceID";
						}
						else
						{
								queryText = "SELECT * FROM View_Resources_PreviewString WHERE NamespaceName LIKE '" + safeNamespaceName + "%' ORDER BY ResourceID";
						}

						return DataBaseHelper.ExecuteDataTable( this._dbProvider, CommandType.Text, queryText);
				}

				/// <summary>
				/// Returns the procedure's rows for one resource and type, passing the neutral
				/// culture's LCID.
				/// </summary>
				public DataTable RetrieveOthersCultures(CultureInfo cultureNeutral, Int32 resourceID, ResourceType resourceType)
				{
						DataBaseParameters param = new DataBaseParameters( this._dbProvider );
						param.Add( "CultureNeutral", cultureNeutral.LCID );
						param.Add( "ResourceID", resourceID );
						param.Add( "ResourceType", resourceType.GetHashCode() );

						return DataBaseHelper.ExecuteDataTable( this._dbProvider, "proc_Resources_RetrieveOthersCultures", param);
				}

				/// <summary>
				/// Runs the same namespace update that UpdateResources uses for modified rows, for
				/// one resource given by ID.
				/// </summary>
				public void NamespaceUpdate(Int32 resourceID, Int32 namespaceID, String namespacesList)
				{
						DataBaseParameters param = new DataBaseParameters( this._dbProvider );
						param.Add("ResourceID", resourceID );
						param.Add("NamespaceID", namespaceID );
						param.Add("NamespacesList", namespacesList );

						DataBaseHelper.ExecuteNonQuery(this._dbProvider, "proc_Resources_NamespaceUpdate", param );
				}

        /// <summary>
        /// Only Added and Deleted rows reach the database here. Modified rows and any other state
        /// return -1 at once, and UpdateResources reads -1 as "no new ID".
        /// </summary>
        private Int32 UpdateResourcesDataBase( ResourcesCultureDataset.ResourcesRow resourceRow, Int32 namespaceID, String namespacesList )
        {
            String procedure = String.Empty;
            Dictionary<string, Object> param = new Dictionary<string, object>();
            switch (resourceRow.RowState)
            {
                case DataRowState.Added:
                    procedure = "proc_Resources_Insert";
                    param = new Dictionary<string, object>();
                    param.Add("ResourceKey", resourceRow.ResourceKey);
                    param.Add("ResourceType", resourceRow.ResourceType);
                    param.Add("NamespaceID", namespaceID);
                    param.Add("NamespacesList", namespacesList);
                    break;
                case DataRowState.Deleted:
                    procedure = "proc_Resources_Remove";
                    param = new Dictionary<string, object>();
                    param.Add("ResourceID", resourceRow.ResourceID);
                    break;
                case DataRowState.Modified:
                    return -1;
                default:
                    return -1;
            }
            DataBaseParameters parameters = new DataBaseParameters(this._dbProvider, param);
            // For an insert, the scalar is the new ResourceID that UpdateResources copies into the
            // change set.
            return Convert.ToInt32(DataBaseHelper.ExecuteScalar(this._dbProvider, procedure, parameters));
        }

				/// <summary>
				/// Disposes the shared connection, after which none of this store's methods should
				/// be called.
				/// </summary>
				public void Dispose()
				{
						this._dbProvider.Connection.Dispose();
				}
		}
}
