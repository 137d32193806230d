namespace JalvaTec.Core.DataAccess
{
	using System.Data;
	using System.Collections;
    using JalvaTec.Core.DataAccess.View;
    using System.Collections.Generic;

	/// <summary>
	/// Implements a strongly typed collection of <see cref="IDataParameter" /> objects.
	/// </summary>
	public class DataBaseParameters : CollectionBase
	{
		#region Private declarations

		/// <summary>
		/// The provider object.
		/// </summary>
		private DataBaseProvider _provider;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or Sets the <see cref="DataBaseProvider" /> object.
		/// </summary>
		/// <value>
		/// The <see cref="DataBaseProvider" /> object.
		/// </value>
		public DataBaseProvider Provider
		{
			get { return _provider; }
			// Parameters that were already added keep the type created by the previous provider.
			set { _provider = value; }
		}

		#endregion

		#region Contructors

		/// <summary>
		/// Constructor of <see cref="DataBaseParameters" /> class.
		/// </summary>
		/// <param name="provider">The <see cref="DataBaseProvider" /> object.</param>
		public DataBaseParameters(DataBaseProvider provider)
		{
			_provider = provider;
		}

        /// <summary>
        /// Constructor of <see cref="DataBaseParameters" /> class.
        /// </summary>
        /// <param name="provider">The <see cref="DataBaseProvider" /> object.</param>
        /// <param name="parametersConvert">Collection of parameters for the statement.</param>
        public DataBaseParameters(DataBaseProvider provider, Dictionary<string, object> parametersConvert)
        {
            _provider = provider;
            // The provider is set first because ConvertFrom adds each entry through
            // provider.CreateParameter.
            ConvertFrom(parametersConvert);
        }

		#endregion

		#region Methods

		public int Add(string parameterName, object value)
		{
            return Add(parameterName, value, ParameterDirection.Input);
        }

        public int Add(string parameterName, object value, ParameterDirection direction)
        {
            // Needs a non-null Provider. The provider decides the concrete parameter type and the
            // @ prefix.
            return Add(_provider.CreateParameter(parameterName, value, direction));
        }

		/// <summary>
		/// Adds the item as given, without going through the provider, and returns its index.
		/// </summary>
		public int Add(IDataParameter item)
		{
			return this.List.Add(item);
		}

		public IDataParameter this[int index]
		{
			get
			{
				return (IDataParameter)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

        public void ConvertFrom(Dictionary<string, object> parameters)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                // Every entry becomes an input parameter appended after any existing ones.
                // Dictionary order is not guaranteed, which matters where parameters bind by
                // position.
                Add(parameter.Key, parameter.Value);
            }
        }
		#endregion
	}
}
