using GalaSoft.MvvmLight.Messaging;
using Novacode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Odbc;
using System.Linq;
using System.Windows.Controls;

namespace PelnoDor.Models
{
    partial class CEMDocXGenerator
    {
        private void InsertImprovementPlanTable(DocX document, ObservableCollection<MeasurePointCEM> list)
        {
            Paragraph placeholder = document.Paragraphs.Last();
            bool tagFound = false;

            //Cerchiamo tag
            foreach (Paragraph p in document.Paragraphs)
            {
                if (p.Text.Contains("improvementPlanTable"))
                {
                    placeholder = p;
                    tagFound = true;
                }
            }

            //Tag non trovato
            if (!tagFound)
                return;

            List<MeasurePointCEM> measList1 = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => (me.Name == "Picco ponderato" || me.Name == "Analisi in frequenza o Wideband") && me.MeasuresList.Any(meas => meas.IsUsed)))).ToList();
            List<MeasurePointCEM> measList1bad = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => (me.Name == "Picco ponderato" || me.Name == "Analisi in frequenza o Wideband") && me.MeasuresList.Any(meas => meas.IsUsed && !meas.OutCome)))).ToList();
            List<MeasurePointCEM> measList2 = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Campo statico" && me.MeasuresList.Any(meas => meas.IsUsed)))).ToList();
            List<MeasurePointCEM> measList2bad = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Campo statico" && me.MeasuresList.Any(meas => meas.IsUsed && !meas.OutCome)))).ToList();
            List<MeasurePointCEM> measList3 = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Alta frequenza" && me.MeasuresList.Any(meas => meas.IsUsed)))).ToList();
            List<MeasurePointCEM> measList3bad = list.Where(m => m.DescList.Any(md => md.MethodsList.Any(me => me.Name == "Alta frequenza" && me.MeasuresList.Any(meas => meas.IsUsed && !meas.OutCome)))).ToList();


            int spaceTaken = 0;

            if (measList1bad.Any())
                spaceTaken += 2;
            else
                spaceTaken += 1;

            if (measList2bad.Any())
                spaceTaken += 2;
            else
                spaceTaken += 1;

            if (measList3bad.Any())
                spaceTaken += 2;
            else
                spaceTaken += 1;

            Table tableA = document.AddTable(1 + 6 + spaceTaken + measList1bad.Count + measList2bad.Count + measList3bad.Count, 7);
            int[] mergeIndices = { 5, 5 };

            tableA.Alignment = Alignment.center;
            tableA.SetColumnWidth(0, 400);
            tableA.SetColumnWidth(1, 750);
            tableA.SetColumnWidth(2, 750);
            tableA.SetColumnWidth(3, 750);
            tableA.SetColumnWidth(4, 750);
            tableA.SetColumnWidth(5, 750);
            tableA.SetColumnWidth(6, 750);


            int rowIndex = 0;

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "PIANO DI MIGLIORAMENTO", 16, "", "#A6A6A6", true, mergeIndices, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Sorgenti di campo elettrico e magnetico variabili in bassa frequenza (1 Hz – 10 MHz)", 11, "", "#D9D9D9", true, mergeIndices, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Effetti diretti sulla salute: stimolazione del sistema nervoso. (Vedi cap. 4.1)", 11, "", "#D9D9D9", true, mergeIndices, "center");
            if (measList1bad.Any())
            {
                MergeAndFormatCells(tableA.Rows[rowIndex], 5, 6);
                tableA.MergeCellsInColumn(0, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[0], "ID punto di misura", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(1, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[1], "Sorgente", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(2, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[2], "Marca / Modello", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(3, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[3], "Reparto", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(4, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Segnaletica", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex].Cells[5], "Misure di miglioramento", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[5], "Lavoratori", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[6], "Popolazione", 11, "", "#D9D9D9", true, mergeIndices, "center");
                rowIndex += 2;
                foreach (MeasurePointCEM m in measList1bad)
                {
                    SetCellProperties(tableA.Rows[rowIndex].Cells[0], (list.IndexOf(m) + 1).ToString(), 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[1], m.Type, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[2], m.BrandModel, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[3], m.Place, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Applicare la seguente segnaletica in prossimità della sorgente e/o all’ingresso del locale\n", 10, "", "", true, mergeIndices, "center");
                    var u = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/strongmagneticfields.png", document);
                    u.Width = u.Width * 18 / 100;
                    u.Height = u.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u);

                    var u2 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/electromagneticfields.png", document);
                    u2.Width = u2.Width * 18 / 100;
                    u2.Height = u2.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u2);

                    var u3 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/pacemaker.png", document);
                    u3.Width = u3.Width * 18 / 100;
                    u3.Height = u3.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u3);

                    var u4 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/protesi.png", document);
                    u4.Width = u4.Width * 18 / 100;
                    u4.Height = u4.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u4);

                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                    rowIndex++;
                }
            }
            else
            {
                MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
                if (measList1.Any())
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in bassa frequenza per cui è necessario un piano di miglioramento.", 11, "", "", false, mergeIndices, "center", false, true);
                else
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in bassa frequenza per cui è necessaria la misurazione.", 11, "", "", false, mergeIndices, "center", false, true);
            }

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Sorgenti di campo magnetico statico e corrente continua (0-1 Hz)", 11, "", "#D9D9D9", true, mergeIndices, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Effetti diretti sulla salute: vertigini e nausea. (Vedi cap. 4.1)", 11, "", "#D9D9D9", true, mergeIndices, "center");
            if (measList2bad.Any())
            {

                MergeAndFormatCells(tableA.Rows[rowIndex], 5, 6);
                tableA.MergeCellsInColumn(0, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[0], "ID punto di misura", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(1, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[1], "Sorgente", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(2, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[2], "Marca / Modello", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(3, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[3], "Reparto", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(4, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Segnaletica", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex].Cells[5], "Misure di miglioramento", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[5], "Lavoratori", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[6], "Popolazione", 11, "", "#D9D9D9", true, mergeIndices, "center");
                rowIndex += 2;

                foreach (MeasurePointCEM m in measList2bad)
                {
                    SetCellProperties(tableA.Rows[rowIndex].Cells[0], (list.IndexOf(m) + 1).ToString(), 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[1], m.Type, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[2], m.BrandModel, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[3], m.Place, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Applicare la seguente segnaletica in prossimità della sorgente e/o all’ingresso del locale\n", 10, "", "", true, mergeIndices, "center");

                    var u = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/strongmagneticfields.png", document);
                    u.Width = u.Width * 18 / 100;
                    u.Height = u.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u);

                    var u2 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/electromagneticfields.png", document);
                    u2.Width = u2.Width * 18 / 100;
                    u2.Height = u2.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u2);

                    var u3 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/pacemaker.png", document);
                    u3.Width = u3.Width * 18 / 100;
                    u3.Height = u3.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u3);

                    var u4 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/protesi.png", document);
                    u4.Width = u4.Width * 18 / 100;
                    u4.Height = u4.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u4);

                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                    rowIndex++;
                }
            }
            else
            {
                MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
                if (measList2.Any())
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo magnetico statico e corrente continua per cui è necessario un piano di miglioramento.", 11, "", "", false, mergeIndices, "center", false, true);
                else
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo magnetico statico e corrente continua per cui è necessaria la misurazione.", 11, "", "", false, mergeIndices, "center", false, true);
            }

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Sorgenti di campo elettromagnetico in alta frequenza (10 MHz – 7 GHz)", 11, "", "#D9D9D9", true, mergeIndices, "center");

            MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
            SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Effetti diretti sulla salute: riscaldamento dei tessuti. (Vedi cap. 4.1)", 11, "", "#D9D9D9", true, mergeIndices, "center");
            if (measList3bad.Any())
            {
                MergeAndFormatCells(tableA.Rows[rowIndex], 5, 6);
                tableA.MergeCellsInColumn(0, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[0], "ID punto di misura", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(1, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[1], "Sorgente", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(2, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[2], "Marca / Modello", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(3, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[3], "Reparto", 11, "", "#D9D9D9", true, mergeIndices, "center");
                tableA.MergeCellsInColumn(4, rowIndex, rowIndex + 1);
                SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Segnaletica", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex].Cells[5], "Misure di miglioramento", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[5], "Lavoratori", 11, "", "#D9D9D9", true, mergeIndices, "center");
                SetCellProperties(tableA.Rows[rowIndex + 1].Cells[6], "Popolazione", 11, "", "#D9D9D9", true, mergeIndices, "center");
                rowIndex += 2;
                foreach (MeasurePointCEM m in measList3bad)
                {
                    SetCellProperties(tableA.Rows[rowIndex].Cells[0], (list.IndexOf(m) + 1).ToString(), 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[1], m.Type, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[2], m.BrandModel, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[3], m.Place, 10, "", "", true, mergeIndices, "center");
                    SetCellProperties(tableA.Rows[rowIndex].Cells[4], "Applicare la seguente segnaletica in prossimità della sorgente e/o all’ingresso del locale\n", 10, "", "", true, mergeIndices, "center");
                    var u = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/strongmagneticfields.png", document);
                    u.Width = u.Width * 18 / 100;
                    u.Height = u.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u);

                    var u2 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/electromagneticfields.png", document);
                    u2.Width = u2.Width * 18 / 100;
                    u2.Height = u2.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u2);

                    var u3 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/pacemaker.png", document);
                    u3.Width = u3.Width * 18 / 100;
                    u3.Height = u3.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u3);

                    var u4 = PicFromFile(AppDomain.CurrentDomain.BaseDirectory + @"/Helpers/protesi.png", document);
                    u4.Width = u4.Width * 18 / 100;
                    u4.Height = u4.Height * 18 / 100;
                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().AppendPicture(u4);

                    tableA.Rows[rowIndex].Cells[4].Paragraphs.Last().Alignment = Alignment.center;
                    rowIndex++;
                }
            }
            else
            {
                MergeAndFormatCells(tableA.Rows[rowIndex], 0, 6);
                if (measList3.Any())
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in alta frequenza per cui è necessario un piano di miglioramento.", 11, "", "", false, mergeIndices, "center", false, true);
                else
                    SetCellProperties(tableA.Rows[rowIndex++].Cells[0], "Non sono presenti sorgenti di campo elettromagnetico in alta frequenza per cui è necessaria la misurazione.", 11, "", "", false, mergeIndices, "center", false, true);
            }

            tableA.Rows[0].TableHeader = true;
            tableA.Rows[1].TableHeader = true;
            tableA.Rows[2].TableHeader = true;
            tableA.Rows[3].TableHeader = true;
            tableA.Rows[4].TableHeader = true;

            Table table = placeholder.InsertTableBeforeSelf(tableA);
            table.AutoFit = AutoFit.Window;

            placeholder.InsertParagraphBeforeSelf(string.Empty);
            document.ReplaceText("improvementPlanTable", "");
        }
    }
}
