// Stand-in for Microsoft's data connection dialog library (Microsoft.Data.ConnectionUI), written for
// this project: a WinForms dialog where the user picks a data source and its provider and writes the
// connection string.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Data.ConnectionUI
{
	/// <summary>
	/// Dialog to choose a data source, its provider and the connection string.
	/// </summary>
	public class DataConnectionDialog : Form
	{
		private readonly List<DataSource> _dataSources = new List<DataSource>();
		private readonly DataSource _unspecifiedDataSource = new DataSource("<other>");
		private readonly ComboBox dataSourceComboBox = new ComboBox();
		private readonly ComboBox dataProviderComboBox = new ComboBox();
		private readonly TextBox connectionStringTextBox = new TextBox();
		private readonly Button acceptButton = new Button();
		private readonly Button cancelButton = new Button();

		public DataConnectionDialog()
		{
			Text = "Connection Properties";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 230);

			AddLabel("Data source:", 12);
			dataSourceComboBox.Name = "dataSourceComboBox";
			dataSourceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			dataSourceComboBox.SetBounds(12, 30, 396, 21);
			dataSourceComboBox.SelectedIndexChanged += dataSourceComboBox_SelectedIndexChanged;

			AddLabel("Data provider:", 60);
			dataProviderComboBox.Name = "dataProviderComboBox";
			dataProviderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			dataProviderComboBox.SetBounds(12, 78, 396, 21);

			AddLabel("Connection string:", 108);
			connectionStringTextBox.Name = "connectionStringTextBox";
			connectionStringTextBox.Multiline = true;
			connectionStringTextBox.SetBounds(12, 126, 396, 60);

			acceptButton.Name = "acceptButton";
			acceptButton.Text = "OK";
			acceptButton.SetBounds(252, 196, 75, 23);
			acceptButton.Click += acceptButton_Click;
			cancelButton.Name = "cancelButton";
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(333, 196, 75, 23);

			Controls.AddRange(new Control[] { dataSourceComboBox, dataProviderComboBox, connectionStringTextBox, acceptButton, cancelButton });
			AcceptButton = acceptButton;
			CancelButton = cancelButton;
		}

		private void AddLabel(string text, int y)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Location = new Point(12, y);
			Controls.Add(label);
		}

		/// <summary>
		/// Sources offered in the dialog, in the order added.
		/// </summary>
		public ICollection<DataSource> DataSources { get { return _dataSources; } }

		/// <summary>
		/// The source with no fixed kind; its providers are the ones the caller adds.
		/// </summary>
		public DataSource UnspecifiedDataSource { get { return _unspecifiedDataSource; } }

		private DataSource SelectedDataSource { get { return dataSourceComboBox.SelectedItem as DataSource; } }

		public DataProvider SelectedDataProvider { get { return dataProviderComboBox.SelectedItem as DataProvider; } }

		public string ConnectionString { get { return connectionStringTextBox.Text.Trim(); } }

		/// <summary>
		/// Shows the dialog modally and tells how it was closed.
		/// </summary>
		public static DialogResult Show(DataConnectionDialog dialog)
		{
			return dialog.ShowDialog();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			dataSourceComboBox.Items.Clear();
			foreach (DataSource source in _dataSources)
				dataSourceComboBox.Items.Add(source);
			if (dataSourceComboBox.Items.Count > 0)
				dataSourceComboBox.SelectedIndex = 0;
		}

		private void dataSourceComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			dataProviderComboBox.Items.Clear();
			if (SelectedDataSource == null)
				return;
			foreach (DataProvider provider in SelectedDataSource.Providers)
				dataProviderComboBox.Items.Add(provider);
			if (dataProviderComboBox.Items.Count > 0)
				dataProviderComboBox.SelectedIndex = 0;
		}

		private void acceptButton_Click(object sender, EventArgs e)
		{
			// A provider and a connection string are both needed to close with OK.
			if (SelectedDataProvider == null || ConnectionString.Length == 0)
			{
				MessageBox.Show(this, "Choose a data provider and write the connection string.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
