using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Obvolin.Tracing;

namespace Obvolin
{
	public partial class frmApp
	{
		private MenuItem mnuFileExport;
		private MenuItem mnuEditCopyData;

		partial void InitializeExportCommands()
		{
			mnuFileExport = new MenuItem("&Export...", new EventHandler(OnFileExport));
			mnuEditCopyData = new MenuItem("Copy &Data", new EventHandler(OnEditCopyData));
			// Before the separator above Recent Files
			mnuFile.MenuItems.Add(mnuFile.MenuItems.IndexOf(mnuFileRecent) - 1, mnuFileExport);
			mnuEdit.MenuItems.Add(mnuEditCopyData);
			mnuFileExport.Enabled = mnuEditCopyData.Enabled = false;
			DocumentChanged += new EventHandler(OnExportDocumentChanged);
		}

		private void OnExportDocumentChanged(object sender, EventArgs e)
		{
			mnuFileExport.Enabled = mnuEditCopyData.Enabled = IsDocumentOpen;
		}

		private void OnFileExport(object sender, EventArgs e)
		{
			ExportData(false);
		}

		private void OnEditCopyData(object sender, EventArgs e)
		{
			ExportData(true);
		}

		/// <summary>
		/// Export is what the trial guards: past the trial the reminder shows and nothing is
		/// exported. Otherwise the export settings are edited and the data written.
		/// </summary>
		private void ExportData(bool bClipboard)
		{
			if (!IsDocumentOpen)
				return;
			if (frmRemind.do_(this, OnJustRegistered, false) != DialogResult.OK)
				return;
			using (DlgExportData dlg = new DlgExportData(m_ExportInfo, m_Series, bClipboard, m_Help))
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
			}
			SetDirty(true);
			WriteExportData(bClipboard);
		}

		/// <summary>
		/// Writes the series marked for export as the export settings say: to their file, or as
		/// text on the clipboard.
		/// </summary>
		internal void WriteExportData(bool bClipboard)
		{
			if (bClipboard)
			{
				using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
				{
					WriteExportData(sw);
					Clipboard.SetDataObject(sw.ToString(), true);
				}
				return;
			}
			try
			{
				using (StreamWriter sw = new StreamWriter(m_ExportInfo.Filename, false, Encoding.UTF8))
					WriteExportData(sw);
			}
			catch (Exception ex)
			{
				if (!(ex is IOException || ex is UnauthorizedAccessException))
					throw;
				MessageBox.Show(this, string.Format("'{0}' could not be written.\n{1}", m_ExportInfo.Filename, ex.Message), "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// CSV and Tab: for each series its name, then one line of X and Y for each point, with
		/// an empty line after each continuous run. XML: series elements holding segment elements
		/// of points. Numbers are written culture-independent.
		/// </summary>
		private void WriteExportData(TextWriter tw)
		{
			if (m_ExportInfo.Format == ExportInfo.EFormat.XML)
			{
				XmlTextWriter xmlDoc = new XmlTextWriter(tw);
				xmlDoc.Formatting = Formatting.Indented;
				xmlDoc.WriteStartDocument();
				xmlDoc.WriteStartElement("obvolin-export");
				foreach (Series cSeries in m_Series)
				{
					if (!cSeries.Export)
						continue;
					xmlDoc.WriteStartElement("series");
					xmlDoc.WriteAttributeString("name", cSeries.Name);
					foreach (PointF[] aptRun in cSeries.GetGraphData(m_ExportInfo))
					{
						xmlDoc.WriteStartElement("segment");
						foreach (PointF pt in aptRun)
						{
							xmlDoc.WriteStartElement("point");
							PointWriter.WritePointAsAttribute(xmlDoc, pt);
							xmlDoc.WriteEndElement();
						}
						xmlDoc.WriteEndElement();
					}
					xmlDoc.WriteEndElement();
				}
				xmlDoc.WriteEndElement();
				xmlDoc.WriteEndDocument();
				xmlDoc.Flush();
				return;
			}

			string strSeparator = m_ExportInfo.Separator;
			foreach (Series cSeries in m_Series)
			{
				if (!cSeries.Export)
					continue;
				tw.WriteLine(cSeries.Name);
				foreach (PointF[] aptRun in cSeries.GetGraphData(m_ExportInfo))
				{
					foreach (PointF pt in aptRun)
						tw.WriteLine("{0}{1}{2}", pt.X.ToString(CultureInfo.InvariantCulture), strSeparator, pt.Y.ToString(CultureInfo.InvariantCulture));
					tw.WriteLine();
				}
			}
		}
	}
}
