/*
 * Holds one row of the Components table as an editable, bindable record that loads itself, inserts
 * or updates itself, and deletes itself through the shared data-access object, building SQL text
 * from its fields. Each property setter stores a changed value, recomputes the dirty flag against
 * a snapshot of original values and raises PropertyChanged. BeginEdit takes that snapshot and
 * CancelEdit restores it, while a successful load, a save that writes, and delete all end in
 * EndEditIntern, which retakes the snapshot. UPDATE and DELETE find the row by the ID held in that
 * snapshot. The database path is the record's own path or, when that is empty, its parent
 * collection's.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data.OleDb;
using System.Globalization;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Formula
{
	public class Component : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IEditableObject
	{
		public enum E_Kind : int {
			Component = 0,
			Converter = 1
		}

		private string _path;
		private long _ID;
		private string _code;
		private string _description;
		private string _extCode;
		private float _sw;
		private long _color;
		private float _cost;
		private bool _costByWeight;
		private float _price;
		private bool _priceByWeight;
		private long _unitId;
		private long _kind;
		private string _note1;
		private string _note2;
		private string _note3;
		private long _sf1;
		private long _sf2;
		private long _sf3;
		private long _sf4;
		private long _users;
		private long _flags;
		private string _barcode;
		
		/// <summary>
		/// True while any persisted field differs from its snapshot value, as computed by
		/// checkPropertyChanged; EndEditIntern clears it and CancelEdit restores the value saved
		/// with the snapshot.
		/// </summary>
		private bool _isDirty;
		/// <summary>
		/// Uses '.' as the decimal separator so floats written into SQL text do not depend on the
		/// thread culture; 1.5 becomes "1.5" even where the culture would print "1,5".
		/// </summary>
		public static System.Globalization.NumberFormatInfo _nfi;

		static Component() {
			_nfi = new System.Globalization.NumberFormatInfo();
			_nfi.NumberDecimalSeparator = ".";
		}

		/// <summary>
		/// Besides sw 1 and color 16777215, every field is zero, false or empty; load passes the
		/// same two values as fallbacks for columns 4 and 5.
		/// </summary>
		public Component() :this(0, "", "", "", 1F, 16777215, 0, false, 0, false, 0, 0,
				"", "", "", 0, 0, 0, 0, 0) {}

		public Component(long pId, string pCode, string pDescription):this(pId, pCode, pDescription, "", 1F, 16777215, 0, false, 0, false, 0, 0,
			"", "", "", 0, 0, 0, 0, 0) {}

		/// <summary>
		/// Supplies 0 for sf4 and passes barcode on as a missing value to the main constructor.
		/// </summary>
		public Component(long ID, string code, string description, string extCode, float sw, long color, float cost, bool costByWeight, float price, bool priceByWeight, long unitId, long kind,
			string note1, string note2, string note3, long sf1, long sf2, long sf3, long users, long flags) : this(ID, code, description, extCode, sw, color, cost, costByWeight, price, priceByWeight, 
			unitId, kind, note1, note2, note3, sf1, sf2, sf3, 0, users, flags) {}
			
		/// <summary>
		/// Keeps the given barcode and supplies 0 for sf4.
		/// </summary>
		public Component(long ID, string code, string description, string extCode, float sw, long color, float cost, bool costByWeight, float price, bool priceByWeight, long unitId, long kind,
			string note1, string note2, string note3, long sf1, long sf2, long sf3, long users, long flags, string barcode) : this(ID, code, description, extCode, sw, color, cost, costByWeight, price, priceByWeight, 
			unitId, kind, note1, note2, note3, sf1, sf2, sf3, 0, users, flags, barcode) {}
			
		/// <summary>
		/// Keeps sf4 and uses an empty barcode, so the Replace calls in save have a string to work
		/// on.
		/// </summary>
		public Component(long ID, string code, string description, string extCode, float sw, long color, float cost, bool costByWeight, float price, bool priceByWeight, long unitId, long kind,
			string note1, string note2, string note3, long sf1, long sf2, long sf3, long sf4, long users, long flags) : this(ID, code, description, extCode, sw, color, cost, costByWeight, price, priceByWeight, 
			unitId, kind, note1, note2, note3, sf1, sf2, sf3, sf4, users, flags, "") {}

		/// <summary>
		/// Marks the record new, so its first save issues an INSERT. The snapshot fields are not
		/// set here and stay 0 or null until BeginEdit or EndEditIntern runs.
		/// </summary>
		public Component(long ID, string code, string description, string extCode, float sw, long color, float cost, bool costByWeight, float price, bool priceByWeight, long unitId, long kind,
			string note1, string note2, string note3, long sf1, long sf2, long sf3, long sf4, long users, long flags, string barcode) {
			this._ID = ID;
			this._code = code;
			this._description = description;
			this._extCode = extCode;
			this._sw = sw;
			this._color = color;
			this._cost = cost;
			this._costByWeight = costByWeight;
			this._price = price;
			this._priceByWeight = priceByWeight;
			this._unitId = unitId;
			this._kind = kind;
			this._note1 = note1;
			this._note2 = note2;
			this._note3 = note3;
			this._sf1 = sf1;
			this._sf2 = sf2;
			this._sf3 = sf3;
			this._sf4 = sf4;
			this._users = users;
			this._flags = flags;
			this._barcode = barcode;
			this._isDirty = false;
			this._editing = false;
			this._new = true;
		}

		/// <summary>
		/// Falls back to the parent collection's path when the own path is null or empty; without a
		/// parent the null or empty value itself is returned.
		/// </summary>
		public string path {
			get {
				if (_path == "" || _path == null){
					if(_parent != null){return _parent.path;}
				}
				return _path;
			}
			set	{
				_path = value;
			}
		}

		public bool isDirty {
			get { return _isDirty; }
			set { _isDirty = value; }
		}
		/// <summary>
		/// Returns an empty string when the record is clean.
		/// </summary>
		public string isDirtyMessage {
			get {
				string _rt = string.Empty;
				if(_isDirty) _rt += "BASE NOT SAVED";
				return _rt;
			}
		}

		/// <summary>
		/// For a dirty record with ID 7, code "A1" and description "Red" this yields "(*) 7 - A1 -
		/// Red"; a clean one has no prefix.
		/// </summary>
		public string statusMessage {
			get {
				string _rt = _isDirty ? "(*) " : "";
				_rt += _ID + " - " + _code + " - " + _description;
				return _rt;
			}
		}

#region Properties
		/// <summary>
		/// Every setter follows this pattern. checkDirty compares the boxed old and new values, so
		/// assigning an equal value changes nothing and raises no event. Changing ID is allowed
		/// because save's UPDATE finds the row by the ID saved in the snapshot and rewrites the ID
		/// column.
		/// </summary>
		public long ID	{
			get { return _ID;	}
			set	{
				try {
					if(checkDirty(_ID, value)) {
						_ID = value;
						checkPropertyChanged("ID");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public string code	{
			get { return _code;	}
			set	{
				try {
					if(checkDirty(_code, value)) {
						_code = value;
						checkPropertyChanged("code");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public string description	{
			get { return _description;	}
			set	{
				try {
					if(checkDirty(_description, value)) {
						_description = value;
						checkPropertyChanged("description");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public string extCode	{
			get { return _extCode;	}
			set	{
				try {
					if(checkDirty(_extCode, value)) {
						_extCode = value;
						checkPropertyChanged("extCode");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public float sw	{
			get { return _sw;	}
			set	{
				try {
					if(checkDirty(_sw, value)) {
						_sw = value;
						checkPropertyChanged("sw");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long color	{
			get { return _color;	}
			set	{
				try {
					if(checkDirty(_color, value)) {
						_color = value;
						checkPropertyChanged("color");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public float cost	{
			get { return _cost;	}
			set	{
				try {
					if(checkDirty(_cost, value)) {
						_cost = value;
						checkPropertyChanged("cost");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public bool costByWeight	{
			get { return _costByWeight;	}
			set	{
				try {
					if(checkDirty(_costByWeight, value)) {
						_costByWeight = value;
						checkPropertyChanged("costByWeight");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public float price	{
			get { return _price;	}
			set	{
				try {
					if(checkDirty(_price, value)) {
						_price = value;
						checkPropertyChanged("price");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public bool priceByWeight	{
			get { return _priceByWeight;	}
			set	{
				try {
					if(checkDirty(_priceByWeight, value)) {
						_priceByWeight = value;
						checkPropertyChanged("priceByWeight");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long unitId	{
			get { return _unitId;	}
			set	{
				try {
					if(checkDirty(_unitId, value)) {
						_unitId = value;
						checkPropertyChanged("unitId");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long kind	{
			get { return _kind;	}
			set	{
				try {
					if(checkDirty(_kind, value)) {
						_kind = value;
						checkPropertyChanged("kind");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public string note1	{
			get { return _note1;	}
			set	{
				try {
					if(checkDirty(_note1, value)) {
						_note1 = value;
						checkPropertyChanged("note1");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public string note2	{
			get { return _note2;	}
			set	{
				try {
					if(checkDirty(_note2, value)) {
						_note2 = value;
						checkPropertyChanged("note2");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public string note3	{
			get { return _note3;	}
			set	{
				try {
					if(checkDirty(_note3, value)) {
						_note3 = value;
						checkPropertyChanged("note3");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long sf1	{
			get { return _sf1;	}
			set	{
				try {
					if(checkDirty(_sf1, value)) {
						_sf1 = value;
						checkPropertyChanged("sf1");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long sf2	{
			get { return _sf2;	}
			set	{
				try {
					if(checkDirty(_sf2, value)) {
						_sf2 = value;
						checkPropertyChanged("sf2");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long sf3	{
			get { return _sf3;	}
			set	{
				try {
					if(checkDirty(_sf3, value)) {
						_sf3 = value;
						checkPropertyChanged("sf3");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long users	{
			get { return _users;	}
			set	{
				try {
					if(checkDirty(_users, value)) {
						_users = value;
						checkPropertyChanged("users");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public long flags	{
			get { return _flags;	}
			set	{
				try {
					if(checkDirty(_flags, value)) {
						_flags = value;
						checkPropertyChanged("flags");
					}
				}catch(Exception e) {
					throw e;
				}
			}
		}

		public string barcode {
			get { return _barcode; }
			set {
				try {
					if (checkDirty(_barcode, value)) {
						_barcode = value;
						checkPropertyChanged("barcode");
					}
				} catch (Exception e) {
					throw e;
				}
			}
		}

#endregion
		/// <summary>
		/// Reads columns by position from 0 to 20, so the code depends on the column order of the
		/// Components table. If no row matches, the fields and the snapshot stay as they were.
		/// </summary>
		public void load(long ID) {
			string sql = "SELECT Components.* FROM Components WHERE ID=" + ID;
			// GdataAccess is shared, so the path has to be set before every query to reach the
			// database for this record.
			globalVariables.GdataAccess.setDbPath(path);
			WithNullDataReader reader = globalVariables.GdataAccess.restituisciDataReader(sql);
			if(reader.Read()) {
				this._ID = reader.GetInt32(0);
				this._code = reader[1].ToString();
				this._description = reader[2].ToString();
				this._extCode = reader[3].ToString();
				// The two-argument overloads take 1 and 16777215 as their second argument, the
				// same values the short constructors use.
				this._sw = reader.GetFloat(4, 1F);
				this._color = reader.GetInt32(5, 16777215);
				this._cost = reader.GetFloat(6);
				this._costByWeight = reader.GetBoolean(7);
				this._price = reader.GetFloat(8);
				this._priceByWeight = reader.GetBoolean(9);
				this._unitId = reader.GetInt32(10);
				this._kind = reader.GetInt32(11);
				this._note1 = reader[12].ToString();
				this._note2 = reader[13].ToString();
				this._note3 = reader[14].ToString();
				this._sf1 = reader.GetInt32(15);
				this._sf2 = reader.GetInt32(16);
				this._sf3 = reader.GetInt32(17);
				this._users = reader.GetInt32(18);
				this._flags = reader.GetInt32(19);
				// If column 20 cannot be read, the barcode becomes empty and the BarCode column is
				// added to the table, because the INSERT and UPDATE in save name that column. The
				// reader is closed before ALTER TABLE runs.
				try {
					this._barcode = reader[20].ToString();
				} catch {
					this._barcode = "";
					reader.Close();
					globalVariables.GdataAccess.eseguiNonQuery("ALTER TABLE [Components] ADD COLUMN [BarCode] NVARCHAR(50)");
				}

				// Makes the loaded values the snapshot and clears the new flag, so the next save
				// is an UPDATE keyed on this ID.
				EndEditIntern();
			}
			reader.Close();
		}
		public void save() {
			
			try {
				// Without this license flag the barcode is cleared before any SQL is built, so an
				// empty BarCode is written.
				if (!globalVariables.Glicense.GetFlag(HERO_License.SoftwareLicenses.E_TintWiseLabLicenseFlags.EnableProTintWiseLab)) {
					this._barcode = "";
				}

				// A clean record that already exists is not written at all.
				if(this._isDirty || this._new) {
					{
						string sql;
						if (this._new) {
							// Single quotes in string values are doubled, so "it's" is written as
							// 'it''s'. Floats are formatted with _nfi, and bools are appended with
							// their default text form.
							sql = "INSERT INTO Components ([ID], [Code], [Description], [Ext_Code], [SW], [Color], [Cost], [Cost_byWeight], [Price], [Price_byWeight], [Unit_ID], [Kind], [Note1], [Note2], [Note3], [SF1], [SF2], [SF3], [Users], [Flags], [BarCode]) VALUES(" +
								this._ID + ", '" + this._code.Replace("'", "''") + "', '" + this._description.Replace("'", "''") + "', '" + this._extCode.Replace("'", "''") + "', " + this._sw.ToString(_nfi) + ", " + this._color + ", " +
								this._cost.ToString(_nfi) + ", " + this._costByWeight + ", " + this._price.ToString(_nfi) + ", " + this._priceByWeight + ", " + this._unitId + ", " + this._kind + ", '" + this._note1.Replace("'","''") + "', '" + this._note2.Replace("'", "''") + "', '" + this._note3.Replace("'", "''") + "', " +
								this._sf1 + ", " + this._sf2 + ", " + this._sf3 + ", " + this._users + ", " + this._flags + ", '" + this._barcode.Replace("'","''") + "');";
						} else {
							
							// The WHERE clause uses _IDOriginal, so a record whose ID was edited
							// still updates its old row. This needs a snapshot from load,
							// BeginEdit or EndEditIntern, because without one _IDOriginal is 0.
							sql = "UPDATE Components SET  [ID]=" + _ID + ", [Code]='" + 
								_code.Replace("'","''") + "', [Description]='" + 
								_description.Replace("'","''") + "', [Ext_Code]='" + 
								_extCode.Replace("'","''") + "', [SW]=" + 
								_sw.ToString(_nfi) + ", [Color]=" + 
								_color + ", [Cost]=" + 
								_cost.ToString(_nfi) + ", [Cost_byWeight]=" + 
								_costByWeight + ", [Price]=" + 
								_price.ToString(_nfi) + ", [Price_byWeight]=" + 
								_priceByWeight + ", [Unit_ID]=" + 
								_unitId + ", [Kind]=" + 
								_kind + ", [Note1]='" + 
								_note1.Replace("'","''") + "', [Note2]='" + 
								_note2.Replace("'","''") + "', [Note3]='" + 
								_note3.Replace("'","''") + "', [SF1]=" + 
								_sf1 + ", [SF2]=" + 
								_sf2 + ", [SF3]=" + 
								_sf3 + ", [Users]=" + 
								_users.ToString() + ", [Flags]=" + 
								_flags.ToString() + ", [BarCode]='" + 
								_barcode.Replace("'","''") + "' WHERE [ID]=" + 
								_IDOriginal;
						}
						globalVariables.GdataAccess.setDbPath(path);
						globalVariables.GdataAccess.eseguiNonQuery(sql);
					}
					// Runs only after the statement executed; if eseguiNonQuery throws, the new
					// and dirty flags stay as they were.
					EndEditIntern();
				}
			}
			catch(Exception e) {
				throw e;
			}
		}
		public void delete(){
			
			try {
				// Matches on the snapshot ID, not the current ID, just as the UPDATE does.
				String sql = "DELETE * FROM Components WHERE [ID]=" + this._IDOriginal;
				globalVariables.GdataAccess.setDbPath(path);
				globalVariables.GdataAccess.eseguiNonQuery(sql);
				// Afterwards the record counts as not new and clean, even though its row no longer
				// exists.
				this.EndEditIntern();
			}
			catch(Exception e) {
				throw e;
			}
		}

		/// <summary>
		/// Unlike the constructors, this sets sw and color to 0. It leaves the new flag, the
		/// editing flag and the snapshot untouched.
		/// </summary>
		private void initializeFields() {
			_ID = 0;
			_code = string.Empty;
			_description = string.Empty;
			_extCode = string.Empty;
			_sw = 0;
			_color = 0;
			_cost = 0;
			_costByWeight = false;
			_price = 0;
			_priceByWeight = false;
			_unitId = 0;
			_kind = 0;
			_note1 = string.Empty;
			_note2 = string.Empty;
			_note3 = string.Empty;
			_sf1 = 0;
			_sf2 = 0;
			_sf3 = 0;
			_users = 0;
			_flags = 0;
			_barcode = "";
			_isDirty = false;
		}


		#region METODI PRIVATI
		/// <summary>
		/// Returns false when both values are null and true when only the old one is null;
		/// otherwise it uses Equals on the boxed values, which compares numbers and strings by
		/// value.
		/// </summary>
		private bool checkDirty(object oldValue, object newValue) {
			bool result = false;
			
			try {
				if(oldValue == null) {
					if(newValue != null)
						result = true;
				}
				else	result = !oldValue.Equals(newValue);

				return result;
			}
			catch(Exception e) {
				throw e;
			}
		}

		/// <summary>
		/// Compares every persisted field with its snapshot, so setting a field back clears the
		/// flag: code "A" to "B" makes the record dirty, and back to "A" makes it clean again if
		/// nothing else differs. Before any snapshot exists, the originals are 0 or null.
		/// </summary>
		private void checkPropertyChanged(string propName) {
			_isDirty = 
			_ID != _IDOriginal ||
			_code != _codeOriginal ||
			_description != _descriptionOriginal ||
			_extCode != _extCodeOriginal ||
			_sw != _swOriginal ||
			_color != _colorOriginal ||
			_cost != _costOriginal ||
			_costByWeight != _costByWeightOriginal ||
			_price != _priceOriginal ||
			_priceByWeight != _priceByWeightOriginal ||
			_unitId != _unitIdOriginal ||
			_kind != _kindOriginal ||
			_note1 != _note1Original ||
			_note2 != _note2Original ||
			_note3 != _note3Original ||
			_sf1 != _sf1Original ||
			_sf2 != _sf2Original ||
			_sf3 != _sf3Original ||
			_users != _usersOriginal ||
			_flags != _flagsOriginal ||
			_barcode != _barcodeOriginal;

			// Raised after _isDirty is updated, so handlers that read isDirty or statusMessage see
			// the new state.
			if(PropertyChanged != null) { PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName)); }
		}
		#endregion
		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region IEditableObject Members
		//INTERNAL

		internal void setParent(ComponentsCollection parent) {
			_parent = parent;
		}

		internal void setNew(bool value) {
			this._new = value;
		}

		/// <summary>
		/// Takes the snapshot only when no edit is already open, so a repeated BeginEdit during an
		/// edit keeps the first set of originals.
		/// </summary>
		public void BeginEdit() {
			if(!this._editing) {
				this._IDOriginal = this._ID;
				this._codeOriginal = this._code;
				this._descriptionOriginal = this._description;
				this._extCodeOriginal = this._extCode;
				this._swOriginal = this._sw;
				this._colorOriginal = this._color;
				this._costOriginal = this._cost;
				this._costByWeightOriginal = this._costByWeight;
				this._priceOriginal = this._price;
				this._priceByWeightOriginal = this._priceByWeight;
				this._unitIdOriginal = this._unitId;
				this._kindOriginal = this._kind;
				this._note1Original = this._note1;
				this._note2Original = this._note2;
				this._note3Original = this._note3;
				this._sf1Original = this._sf1;
				this._sf2Original = this._sf2;
				this._sf3Original = this._sf3;
				this._usersOriginal = this._users;
				this._flagsOriginal = this._flags;
				this._barcodeOriginal = this._barcode;
				this._isDirtyOriginal = this._isDirty;

				this._editing = true;
			}
		}

		/// <summary>
		/// A new record is removed from its parent collection instead of being restored, so it
		/// needs a parent set. An existing record gets every field back from the snapshot,
		/// including the dirty flag, and no PropertyChanged is raised.
		/// </summary>
		public void CancelEdit() {
			if (_new) {
				_parent.Remove(this);
				this._editing = false;
				return;
			}			
			this._ID = this._IDOriginal;
			this._code = this._codeOriginal;
			this._description = this._descriptionOriginal;
			this._extCode = this._extCodeOriginal;
			this._sw = this._swOriginal;
			this._color = this._colorOriginal;
			this._cost = this._costOriginal;
			this._costByWeight = this._costByWeightOriginal;
			this._price = this._priceOriginal;
			this._priceByWeight = this._priceByWeightOriginal;
			this._unitId = this._unitIdOriginal;
			this._kind = this._kindOriginal;
			this._note1 = this._note1Original;
			this._note2 = this._note2Original;
			this._note3 = this._note3Original;
			this._sf1 = this._sf1Original;
			this._sf2 = this._sf2Original;
			this._sf3 = this._sf3Original;
			this._users = this._usersOriginal;
			this._flags = this._flagsOriginal;
			this._barcode = this._barcodeOriginal;
			this._isDirty = this._isDirtyOriginal;

			this._editing = false;
		}

		/// <summary>
		/// Edited values stay in the fields and reach the database only through save; _editing is
		/// left as it is.
		/// </summary>
		public void EndEdit() {}
		#endregion
		
		/// <summary>
		/// Call this after a successful load, save or delete. It clears the new, editing and dirty
		/// flags, and the stored values become the snapshot.
		/// </summary>
		public void EndEditIntern() {
			// Clearing _editing first makes BeginEdit retake the snapshot even if an edit was
			// open.
			this._new = false;
			_editing = false;
			// The stored values become the originals that UPDATE and DELETE match.
			BeginEdit();
			// Cleared again so that a later BeginEdit takes a new snapshot. The stored values now
			// match the snapshot, so the record is clean.
			_editing = false;
			_isDirty = false;
		}
		
		#region Private Fields Original
		/// <summary>
		/// Snapshot values taken by BeginEdit, used by checkPropertyChanged, CancelEdit and the
		/// WHERE clauses of save and delete.
		/// </summary>
		private long _IDOriginal;
		private string _codeOriginal;
		private string _descriptionOriginal;
		private string _extCodeOriginal;
		private float _swOriginal;
		private long _colorOriginal;
		private float _costOriginal;
		private bool _costByWeightOriginal;
		private float _priceOriginal;
		private bool _priceByWeightOriginal;
		private long _unitIdOriginal;
		private long _kindOriginal;
		private string _note1Original;
		private string _note2Original;
		private string _note3Original;
		private long _sf1Original;
		private long _sf2Original;
		private long _sf3Original;
		private long _usersOriginal;
		private long _flagsOriginal;
		private string _barcodeOriginal;
		private bool _isDirtyOriginal;
		#endregion

		/// <summary>
		/// True between BeginEdit and CancelEdit or EndEditIntern; while it is set, BeginEdit does
		/// not overwrite the snapshot.
		/// </summary>
		bool _editing;
		/// <summary>
		/// Set through setParent. It supplies the fallback path and is the collection that
		/// CancelEdit removes a new record from.
		/// </summary>
		ComponentsCollection _parent;

		/// <summary>
		/// True from construction until EndEditIntern. It chooses INSERT over UPDATE in save and
		/// removal over restore in CancelEdit.
		/// </summary>
		bool _new;

	}
}
