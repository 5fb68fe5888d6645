/* Stand-in for kernel32's INI profile calls, which Linux lacks: only the two that
   APPLICATION_SETTINGS makes. It reads the INI file named in the call: [section] lines and
   KEY=VALUE lines, a key matched within its own section. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *Trim(char *Text)
{
    char *End;

    while (isspace((unsigned char)*Text))
        Text++;
    End = Text + strlen(Text);
    while (End > Text && isspace((unsigned char)End[-1]))
        *--End = '\0';

    return Text;
}

/* Copies the key's value, or Default when the key is absent, cut to Size; returns the characters copied. */
int GetPrivateProfileString(const char *Section, const char *Key, const char *Default, char *Buffer, int Size, const char *File_Name)
{
    char Line[1024], Current_Section[1024] = "", *Text, *Mark;
    const char *Result = Default ? Default : "";
    int Length;
    FILE *File = fopen(File_Name, "r");

    while (File && fgets(Line, sizeof Line, File))
    {
        Text = Trim(Line);
        if (*Text == '[' && (Mark = strchr(Text, ']')))
        {
            *Mark = '\0';
            strcpy(Current_Section, Text + 1);
        }
        else if ((Mark = strchr(Text, '=')) && strcasecmp(Current_Section, Section) == 0)
        {
            *Mark = '\0';
            if (strcasecmp(Trim(Text), Key) == 0)
            {
                Result = Trim(Mark + 1);
                break;
            }
        }
    }

    Length = strlen(Result);
    if (Length > Size - 1)
        Length = Size - 1;
    memcpy(Buffer, Result, Length);
    Buffer[Length] = '\0';
    if (File)
        fclose(File);

    return Length;
}

/* Fills Buffer with each section name and a NUL, then one more NUL; returns the count without that last NUL. */
int GetPrivateProfileSectionNamesA(char *Buffer, int Size, const char *File_Name)
{
    char Line[1024], *Text, *Mark;
    int Count = 0;
    FILE *File = fopen(File_Name, "r");

    while (File && fgets(Line, sizeof Line, File))
    {
        Text = Trim(Line);
        if (*Text == '[' && (Mark = strchr(Text, ']')))
        {
            if (Count + (Mark - Text) + 1 > Size)
                break;
            *Mark = '\0';
            strcpy(Buffer + Count, Text + 1);
            Count += Mark - Text;
        }
    }
    Buffer[Count] = '\0';
    if (File)
        fclose(File);

    return Count;
}
