/* Заглушка user32.dll для Mono вне Windows (не настоящая библиотека Windows).
 * Перетаскивание окна средствами Windows здесь недоступно: функции ничего не делают,
 * чтобы щелчок левой кнопкой по часам не завершал программу. */

int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hWnd, int Msg, int wParam, int lParam)
{
    return 0;
}
